/*
 * Carries a rejected approval request across module boundaries as an integration event, keeping
 * only the request id, the item type string and the raw item identifier.
 */
using Newtonsoft.Json;
using MivaVex.Point.Approvals.Application.ApprovalRequests.SubmitApprovalRequest.Integration;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;
using MivaVex.Point.Approvals.Domain.ApprovalRequests.Events;

namespace MivaVex.Point.Approvals.Application.ApprovalRequests.RejectApprovalRequest.Integration
{
    internal class ApprovalRequestRejectedIntegrationEvent : IntegrationEvent<ApprovalRequestRejectedEvent>
    {
        public int RequestId { get; }
        
        public string ApprovableItemType { get; }
        
        public object ItemIdentifier { get; }
        
        /// <summary>
        /// Json.NET uses this constructor when rebuilding the event from a serialized message,
        /// setting the three values with no domain event involved.
        /// </summary>
        [JsonConstructor]
        public ApprovalRequestRejectedIntegrationEvent(int requestId, string approvableItemType, object itemIdentifier)
        {
            RequestId = requestId;
            ApprovableItemType = approvableItemType;
            ItemIdentifier = itemIdentifier;
        }

        /// <summary>
        /// Built from the domain event by unwrapping each strongly typed value into its primitive.
        /// </summary>
        public ApprovalRequestRejectedIntegrationEvent(ApprovalRequestRejectedEvent domainEvent) : base(domainEvent)
        {
            RequestId = domainEvent.Request.Id.Value;
            ApprovableItemType = domainEvent.Request.ApprovableItem.Type.Value;
            ItemIdentifier = domainEvent.Request.ApprovableItem.Identifier.Value;
        }
    }
}
