/*
 * Carries a granted approval: the approval request id, a type string saying which kind of item was
 * approved, and that item's identifier as an untyped object. Newtonsoft rebuilds it from JSON
 * through the JsonConstructor.
 */
using Newtonsoft.Json;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;

namespace MivaVex.Point.Provisioning.Infrastructure.ResourceProvisionRequests.ApprovalRequestApproved
{
    public class ApprovalRequestApprovedIntegrationEvent : IntegrationEvent
    {
        public int RequestId { get; }

        public string ApprovableItemType { get; }
        
        public object ItemIdentifier { get; }

        [JsonConstructor]
        public ApprovalRequestApprovedIntegrationEvent(int requestId, string approvableItemType, object itemIdentifier)
        {
            RequestId = requestId;
            ApprovableItemType = approvableItemType;
            ItemIdentifier = itemIdentifier;
        }
    }
}
