using System;
using MivaVex.Point.Domain.SeedWork;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using Newtonsoft.Json;

namespace MivaVex.Point.Application.SeedWork.IntegrationEvents
{
    /// <summary>
    /// Event sent between modules over the event bus. One made from a domain event carries that
    /// event's id as CorrelationId and the name of the assembly that raised it as
    /// OriginatingDomain.
    /// </summary>
    public abstract class IntegrationEvent : ServiceBusEvent
    {
        protected IntegrationEvent()
        {
        }

        protected IntegrationEvent(IDomainEvent domainEvent)
        {
            CorrelationId = domainEvent.Id;
            OriginatingDomain = domainEvent.GetType().Assembly.GetName().Name;
        }

        [JsonProperty]
        public Guid CorrelationId { get; private set; }

        [JsonProperty]
        public string OriginatingDomain { get; private set; }
    }
}
