using System;
using System.Threading.Tasks;

namespace MivaVex.Point.AzureServiceBus
{
    /// <summary>
    /// Sends messages to queues and receives them.
    /// </summary>
    public interface IAzureServiceBusProvider
    {
        Task SendAsync(string queueName, string subject, string body, int priority);

        /// <summary>
        /// Hands each message of the queue to handleMessage, at most maxConcurrentCalls at once;
        /// a message for which it returns false, or throws, goes back to the queue.
        /// </summary>
        Task StartReceivingAsync(string queueName, int maxConcurrentCalls, Func<string, string, Task<bool>> handleMessage);
    }
}
