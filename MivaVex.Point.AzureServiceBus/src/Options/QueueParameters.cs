using System;

namespace MivaVex.Point.AzureServiceBus.Options
{
    /// <summary>
    /// How this process uses one queue.
    /// </summary>
    public class QueueParameters
    {
        public string QueueName { get; set; }

        /// <summary>
        /// How many commands of the queue are handled at once; read when the queue's first
        /// subscription is made. Left out, one at a time.
        /// </summary>
        public Func<int> MaxConcurrentCalls { get; set; }

        /// <summary>
        /// This process only sends to the queue: subscriptions on it receive nothing.
        /// </summary>
        public bool IsWriteOnly { get; set; }
    }
}
