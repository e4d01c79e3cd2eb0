/*
 * Hands out the next approval request id by delegating to the request repository's NextId; the
 * service keeps no state of its own and adds no rules.
 */
namespace MivaVex.Point.Approvals.Domain.ApprovalRequests {
    public class ApprovalRequestIdentityService : IApprovalRequestIdentityService {
        private readonly IApprovalRequestRepository _approvalPolicyRepository;

        public ApprovalRequestIdentityService(IApprovalRequestRepository approvalPolicyRepository) {
            _approvalPolicyRepository = approvalPolicyRepository;
        }

        public ApprovalRequestId NexRequestId() {
            return _approvalPolicyRepository.NextId();
        }
    }
}
