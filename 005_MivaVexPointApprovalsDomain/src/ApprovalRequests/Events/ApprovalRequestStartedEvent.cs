/*
 * Raised once the first stage of a request has started.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.ApprovalRequests.Events {
    public class ApprovalRequestStartedEvent : DomainEvent {
        public ApprovalRequest Request { get; }

        public ApprovalRequestStartedEvent(ApprovalRequest request) {
            Request = request;
        }
    }
}
