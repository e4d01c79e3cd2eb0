/*
 * Raised after a stage finishes, right after the matching stage approved or rejected event;
 * carries the request, the deciding approver and the stage.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.ApprovalRequests.Events {
    public class ApprovalProcessStageCompleted : DomainEvent {
        public ApproverId CompletedBy { get; }
        public ApprovalRequest Request { get; }
        public IApprovalProcessStage Stage { get; }

        public ApprovalProcessStageCompleted(ApprovalRequest request, ApproverId approver, IApprovalProcessStage stage) {
            CompletedBy = approver;
            Request = request;
            Stage = stage;
        }
    }
}
