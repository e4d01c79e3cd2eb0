/*
 * Flattens an approval-request-approved domain event into an integration event that holds the
 * request id, the approvable item's type and the item's identifier. A second constructor lets
 * Newtonsoft.Json rebuild the event from those three values.
 */
using Newtonsoft.Json;
using MivaVex.Point.Approvals.Domain.ApprovalRequests.Events;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;

namespace MivaVex.Point.Approvals.Application.ApprovalRequests.ApproveApprovalRequest.Integration
{
    internal class ApprovalRequestApprovedIntegrationEvent
        : IntegrationEvent<ApprovalRequestApprovedEvent>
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

        public ApprovalRequestApprovedIntegrationEvent(ApprovalRequestApprovedEvent domainEvent)
            : base(domainEvent)
        {
            RequestId = domainEvent.Request.Id.Value;
            ApprovableItemType = domainEvent.Request.ApprovableItem.Type.Value;
            // ItemIdentifier is typed object, so after a JSON round trip its runtime type can
            // differ from that of the original value.
            ItemIdentifier = domainEvent.Request.ApprovableItem.Identifier.Value;
        }
    }
}
