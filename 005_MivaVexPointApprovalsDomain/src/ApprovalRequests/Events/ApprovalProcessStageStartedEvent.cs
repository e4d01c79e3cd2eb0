/*
 * Raised when a stage starts, after the ApprovalRequestedEvent for each of its approvers; carries
 * the request and the stage.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.ApprovalRequests.Events {
    public class ApprovalProcessStageStartedEvent : DomainEvent {
        public ApprovalRequest Request { get; }
        public IApprovalProcessStage Stage { get; }

        public ApprovalProcessStageStartedEvent(ApprovalRequest request, IApprovalProcessStage stage) {
            Request = request;
            Stage = stage;
        }
    }
}
