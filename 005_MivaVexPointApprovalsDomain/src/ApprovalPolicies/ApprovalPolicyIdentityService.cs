/*
 * Hands out new policy ids and stage definition ids by delegating directly to the policy
 * repository's NextId and NextStageId, so the numbering is decided by the repository.
 * ApprovalPolicy.DefineNewStage reaches NextStageDefinitionId through the interface.
 */
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.ApprovalPolicies
{
    public class ApprovalPolicyIdentityService : IApprovalPolicyIdentityService
    {
        private readonly IApprovalPolicyRepository _approvalPolicyRepository;

        public ApprovalPolicyIdentityService(IApprovalPolicyRepository approvalPolicyRepository)
        {
            _approvalPolicyRepository = approvalPolicyRepository;
        }

        public ApprovalPolicyId NextPolicyId()
        {
            return _approvalPolicyRepository.NextId();
        }

        public ApprovalStageDefinitionId NextStageDefinitionId()
        {
            return _approvalPolicyRepository.NextStageId();
        }
    }
}
