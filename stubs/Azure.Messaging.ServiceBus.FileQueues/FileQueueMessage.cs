// Stand-in for Azure Service Bus (a server these machines lack): a message as it lies in a
// queue folder. The README names it.
using System;

namespace Azure.Messaging.ServiceBus.FileQueues
{
    public class FileQueueMessage
    {
        public string MessageId { get; set; } = Guid.NewGuid().ToString("N");

        /// <summary>
        /// What the message is (the receiver picks its handler by it).
        /// </summary>
        public string Subject { get; set; }

        public string Body { get; set; }

        /// <summary>
        /// Of the messages waiting in a queue, those with the higher priority are delivered first.
        /// </summary>
        public int Priority { get; set; }

        public DateTime EnqueuedTimeUtc { get; set; }

        /// <summary>
        /// How many times the message was handed to a receiver and given back.
        /// </summary>
        public int DeliveryCount { get; set; }
    }
}
