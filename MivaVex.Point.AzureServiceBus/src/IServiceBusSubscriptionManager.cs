using System;
using System.Threading.Tasks;
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.Point.AzureServiceBus
{
    /// <summary>
    /// Keeps, per queue, which command names are handled and how.
    /// </summary>
    public interface IServiceBusSubscriptionManager
    {
        /// <summary>
        /// Records that commands of TCommand arriving on the queue go to THandler; handle takes
        /// the command's JSON. Returns true when this is the queue's first subscription.
        /// </summary>
        bool AddSubscription<TCommand, THandler>(string queueName, Func<string, Task> handle)
            where TCommand : ServiceBusCommand
            where THandler : ICommandBusHandler<TCommand>;

        /// <summary>
        /// What handles the commands sent under commandName on the queue, or null if nothing does.
        /// </summary>
        Func<string, Task> GetHandler(string queueName, string commandName);
    }
}
