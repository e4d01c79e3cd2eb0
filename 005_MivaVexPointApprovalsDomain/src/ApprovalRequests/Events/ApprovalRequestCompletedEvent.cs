/*
 * Raised together with the request approved or rejected event; carries the request and its final
 * outcome as a completion status.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.ApprovalRequests.Events {
    public class ApprovalRequestCompletedEvent : DomainEvent {
        public ApprovalRequest Request { get; }
        public ApprovalRequestCompletionStatusEnum Status { get; }

        public ApprovalRequestCompletedEvent(ApprovalRequest request, ApprovalRequestCompletionStatusEnum status) {
            Request = request;
            Status = status;
        }
    }
}
