/*
 * Converts an approval-request-completed domain event into an integration event carrying the
 * requester id, the request id, the completion status and a DTO of the approvable item. The JSON
 * constructor rebuilds the event from those four values. The paired handler receives the event and
 * returns a completed task without acting on it.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MivaVex.Point.Approvals.Domain.ApprovalRequests.Events;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.Point.Approvals.Application.ApprovalRequests.ApproveApprovalRequest.Integration
{
    internal class ApprovalRequestCompletedIntegrationEvent
        : IntegrationEvent<ApprovalRequestCompletedEvent>
    {
        public int RequesterId { get; }
        public int RequestId { get; }
        public ApprovalRequestCompletionStatusEnum Status { get; }
        public ApprovableItemDto Item { get; }

        /// <summary>
        /// The parameter names match the property names, which is how Newtonsoft.Json binds JSON
        /// fields to this constructor.
        /// </summary>
        [JsonConstructor]
        public ApprovalRequestCompletedIntegrationEvent(
            int requesterId, 
            int requestId, 
            ApprovableItemDto item, 
            ApprovalRequestCompletionStatusEnum status)
        {
            RequesterId = requesterId;
            RequestId = requestId;
            Item = item;
            Status = status;
        }

        public ApprovalRequestCompletedIntegrationEvent(ApprovalRequestCompletedEvent domainEvent)
            : base(domainEvent)
        {
            Status = domainEvent.Status;
            RequesterId = domainEvent.Request.RequesterId.Value;
            RequestId = domainEvent.Request.Id.Value;
            // Unlike the approved and canceled events, this event sends the item as one DTO rather
            // than as separate type and identifier fields.
            Item = ApprovableItemDto.FromApprovableItem(domainEvent.Request.ApprovableItem);
        }
    }

    internal class ApprovalRequestCompletedIntegrationEventHandler
        : IIntegrationEventHandler<ApprovalRequestCompletedIntegrationEvent>
    {
        public Task Handle(ApprovalRequestCompletedIntegrationEvent @event)
        {
            return Task.CompletedTask;
        }
    }
}
