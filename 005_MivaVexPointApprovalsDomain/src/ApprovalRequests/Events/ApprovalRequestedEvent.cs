/*
 * Raised for each approver when a stage starts; carries only the ids of the request, approver and
 * stage rather than the request object, and its setters are private.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.ApprovalRequests.Events {
    public class ApprovalRequestedEvent : DomainEvent {
        public ApprovalRequestId RequestId { get; private set; }
        public ApproverId ApproverId { get; private set; }
        public ApprovalProcessStageId StageId { get; private set; }

        public ApprovalRequestedEvent(ApprovalRequestId requestId, ApproverId approverId,
            ApprovalProcessStageId stageId) {
            RequestId = requestId;
            ApproverId = approverId;
            StageId = stageId;
        }
    }
}
