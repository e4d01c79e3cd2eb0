/*
 * Raised when an approval finishes a stage; carries the request, the approver whose answer
 * finished it, and the stage.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.ApprovalRequests.Events {
    public class ApprovalProcessStageApproved : DomainEvent {
        public ApproverId ApprovedBy { get; }
        public ApprovalRequest Request { get; }
        public IApprovalProcessStage Stage { get; }

        public ApprovalProcessStageApproved(ApprovalRequest request, ApproverId approver, IApprovalProcessStage stage) {
            ApprovedBy = approver;
            Request = request;
            Stage = stage;
        }
    }
}
