using System.Threading.Tasks;

namespace MivaVex.SecurityManager.ServiceBus.Abstractions
{
    /// <summary>
    /// Sends commands to named queues and lets handlers receive the commands of a queue.
    /// </summary>
    public interface ICommandBus
    {
        /// <summary>
        /// Puts the command on the named queue; of the commands waiting on a queue, those with
        /// the higher priority are delivered first.
        /// </summary>
        Task Publish(ServiceBusCommand command, string queueName, int priority = 0);

        /// <summary>
        /// Each command of type TCommand that arrives on the named queue reaches a new THandler.
        /// </summary>
        void Subscribe<TCommand, THandler>(string queueName)
            where TCommand : ServiceBusCommand
            where THandler : ICommandBusHandler<TCommand>;
    }
}
