using System;
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.ServiceBus.Abstractions
{
    /// <summary>
    /// Base for events sent over the event bus: each has its own id and creation time, which
    /// survive serialization.
    /// </summary>
    public abstract class ServiceBusEvent
    {
        protected ServiceBusEvent()
        {
            Id = Guid.NewGuid();
            CreationDate = DateTime.UtcNow;
        }

        [JsonProperty]
        public Guid Id { get; private set; }

        [JsonProperty]
        public DateTime CreationDate { get; private set; }
    }
}
