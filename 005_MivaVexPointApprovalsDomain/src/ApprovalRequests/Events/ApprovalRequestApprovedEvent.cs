/*
 * Raised when the whole request ends approved, whether by auto-approval or after its last stage.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.ApprovalRequests.Events {
    public class ApprovalRequestApprovedEvent : DomainEvent {
        public ApprovalRequest Request { get; }

        public ApprovalRequestApprovedEvent(ApprovalRequest request) {
            Request = request;
        }
    }
}
