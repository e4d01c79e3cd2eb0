/*
 * Raised when a rejected stage makes the whole request Rejected.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.ApprovalRequests.Events {
    public class ApprovalRequestRejectedEvent : DomainEvent {
        public ApprovalRequest Request { get; }

        public ApprovalRequestRejectedEvent(ApprovalRequest request) {
            Request = request;
        }
    }
}
