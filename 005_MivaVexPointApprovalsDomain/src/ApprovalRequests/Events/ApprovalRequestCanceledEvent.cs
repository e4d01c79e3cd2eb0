/*
 * Raised when the requester cancels a request that is Created or Processing.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.ApprovalRequests.Events {
    public class ApprovalRequestCanceledEvent : DomainEvent {
        public ApprovalRequest Request { get; }

        public ApprovalRequestCanceledEvent(ApprovalRequest request) {
            Request = request;
        }
    }
}
