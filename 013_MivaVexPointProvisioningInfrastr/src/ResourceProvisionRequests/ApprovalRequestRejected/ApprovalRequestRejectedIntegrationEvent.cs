/*
 * Carries a rejected approval: the approval request id, the kind of item it concerned, and the
 * item identifier as an untyped object. The class has no access modifier, so it is internal.
 */
using Newtonsoft.Json;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;

namespace MivaVex.Point.Provisioning.Infrastructure.ResourceProvisionRequests.ApprovalRequestRejected
{
    class ApprovalRequestRejectedIntegrationEvent : IntegrationEvent
    {
        public int RequestId { get; }

        public string ApprovableItemType { get; }
        
        public object ItemIdentifier { get; }

        [JsonConstructor]
        public ApprovalRequestRejectedIntegrationEvent(int requestId, string approvableItemType, object itemIdentifier)
        {
            RequestId = requestId;
            ApprovableItemType = approvableItemType;
            ItemIdentifier = itemIdentifier;
        }
    }
}
