/*
 * Carries what is needed to open an approval for a provision request: the request, the requester,
 * the approval policy and a display name for the item. It is built either from the domain event
 * ResourceProvisionApprovalStartingEvent, copying those fields, or by Newtonsoft through the
 * JsonConstructor overload.
 */
using Newtonsoft.Json;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests.Events;

namespace MivaVex.Point.Provisioning.Infrastructure.ResourceProvisionRequests.ApprovalRequestStarting
{
    public class ResourceProvisionApprovalStartingIntegrationEvent: IntegrationEvent<ResourceProvisionApprovalStartingEvent> 
    {
        public int RequestId { get; private set; }
        public int RequesterId { get; private set; }
        public int PolicyId { get; private set; }
        public string ApprovableItemName { get; private set; }

        [JsonConstructor]
        public ResourceProvisionApprovalStartingIntegrationEvent(int requestId, int requesterId, int policyId, string approvableItemName)
        {
            RequestId = requestId;
            RequesterId = requesterId;
            PolicyId = policyId;
            ApprovableItemName = approvableItemName;
        }
        
        /// <summary>
        /// The base constructor receives the domain event, so shared integration-event data comes
        /// from it.
        /// </summary>
        public ResourceProvisionApprovalStartingIntegrationEvent(ResourceProvisionApprovalStartingEvent domainEvent) : base(domainEvent)
        {
            // The domain event's RequestId is a typed id; its Value is unwrapped so the
            // integration event holds a plain int.
            RequestId = domainEvent.RequestId.Value;
            RequesterId = domainEvent.RequesterId;
            PolicyId = domainEvent.PolicyId;
            ApprovableItemName = domainEvent.ApprovableItemName;
        }
    }
}
