/*
 * Carries a canceled approval: the approval request id, the kind of item it concerned, and that
 * item's identifier as an untyped object. Newtonsoft rebuilds it from JSON through the
 * JsonConstructor.
 */
using Newtonsoft.Json;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;

namespace MivaVex.Point.Provisioning.Infrastructure.ResourceProvisionRequests.ApprovalRequestCanceled
{
    public class ApprovalRequestCanceledIntegrationEvent : IntegrationEvent
    {
        public int RequestId { get; }

        public string ApprovableItemType { get; }
        
        public object ItemIdentifier { get; }

        [JsonConstructor]
        public ApprovalRequestCanceledIntegrationEvent(int requestId, string approvableItemType, object itemIdentifier)
        {
            RequestId = requestId;
            ApprovableItemType = approvableItemType;
            ItemIdentifier = itemIdentifier;
        }
    }
}
