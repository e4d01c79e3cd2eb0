/*
 * Flattens an approval-request-canceled domain event into an integration event that holds the
 * request id, the approvable item's type and the item's identifier. A second constructor lets
 * Newtonsoft.Json rebuild the event from those three values.
 */
using Newtonsoft.Json;
using MivaVex.Point.Approvals.Domain.ApprovalRequests.Events;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;

namespace MivaVex.Point.Approvals.Application.ApprovalRequests.CancelApprovalRequest.Integration
{
    internal class ApprovalRequestCanceledIntegrationEvent
        : IntegrationEvent<ApprovalRequestCanceledEvent>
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

        public ApprovalRequestCanceledIntegrationEvent(ApprovalRequestCanceledEvent domainEvent)
            : base(domainEvent)
        {
            RequestId = domainEvent.Request.Id.Value;
            ApprovableItemType = domainEvent.Request.ApprovableItem.Type.Value;
            // Because ItemIdentifier is typed object, deserialized JSON may give it a different
            // runtime type than the one it had when sent.
            ItemIdentifier = domainEvent.Request.ApprovableItem.Identifier.Value;
        }
    }
}
