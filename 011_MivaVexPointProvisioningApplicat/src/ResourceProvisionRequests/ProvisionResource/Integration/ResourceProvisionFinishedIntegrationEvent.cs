/*
 * Integration event form of ResourceProvisionFinishedEvent, carrying the provision type, request
 * id, created resource Guid and tenant id as plain values. One constructor builds it from the
 * domain event by unwrapping the request id. The other, marked JsonConstructor, is the one
 * Json.NET uses when deserializing.
 */
using System;
using Newtonsoft.Json;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests.Events;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.ProvisionResource.Integration
{
    public class ResourceProvisionFinishedIntegrationEvent : IntegrationEvent<ResourceProvisionFinishedEvent>
    {
        /// <summary>
        /// This path calls the base class's parameterless constructor, not base(domainEvent), so
        /// any base state comes from that constructor.
        /// </summary>
        [JsonConstructor]
        public ResourceProvisionFinishedIntegrationEvent(int provisionType, int provisionRequestId, Guid createdResourceId, int tenantId)
        {
            // The type arrives as an int and is cast back to the enum. The cast does not check
            // that the value is a defined member.
            ProvisionType = (ResourceProvisionTypeEnum) provisionType;
            ProvisionRequestId = provisionRequestId;
            CreatedResourceId = createdResourceId;
            TenantId = tenantId;
        }

        public ResourceProvisionFinishedIntegrationEvent(ResourceProvisionFinishedEvent domainEvent) : base(domainEvent)
        {
            ProvisionType = domainEvent.ProvisionType;
            // RequestId.Value unwraps the domain id to the plain int carried here.
            ProvisionRequestId = domainEvent.RequestId.Value;
            CreatedResourceId = domainEvent.CreatedResourceId;
            TenantId = domainEvent.TenantId;
        }

        public ResourceProvisionTypeEnum ProvisionType { get; private set; }

        public int ProvisionRequestId { get; private set; }

        public Guid CreatedResourceId { get; private set; }
        
        public int TenantId { get; private set; }
        
    }
}
