/*
 * Raised when a rejection finishes a stage; carries the request, the approver whose rejection
 * ended it, and the stage.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.ApprovalRequests.Events {
    public class ApprovalProcessStageRejected : DomainEvent {
        public ApproverId RejectedBy { get; }
        public ApprovalRequest Request { get; }
        public IApprovalProcessStage Stage { get; }

        public ApprovalProcessStageRejected(ApprovalRequest request, ApproverId approver, IApprovalProcessStage stage) {
            RejectedBy = approver;
            Request = request;
            Stage = stage;
        }
    }
}
