/*
 * Integration event form of ResourceProvisionStartingEvent, carrying only the request id as a
 * plain int. It can be built from the domain event or by Json.NET.
 */
using Newtonsoft.Json;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests.Events;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.ProvisionResource.Integration
{
    public class ResourceProvisionStartingIntegrationEvent : IntegrationEvent<ResourceProvisionStartingEvent>
    {
        /// <summary>
        /// Json.NET uses this constructor when deserializing, and it calls the parameterless base
        /// constructor.
        /// </summary>
        [JsonConstructor]
        public ResourceProvisionStartingIntegrationEvent(int requestId)
        {
            RequestId = requestId;
        }

        public ResourceProvisionStartingIntegrationEvent(ResourceProvisionStartingEvent domainEvent) : base(domainEvent)
        {
            RequestId = domainEvent.RequestId.Value;
        }

        public int RequestId { get; private set; }
    }
}
