/*
 * Returns the id of a tenant's auto-approval policy, and creates one first when the repository has
 * none. The command's tenant id is wrapped as a TenantId and passed to
 * GetAutoApproveApprovalPolicy. On a miss, a new policy is built from an id taken from the
 * identity service and handed to the repository's Add.
 */
using MediatR;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies;
using MivaVex.Point.Approvals.Domain.Tenants;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.Point.Approvals.Application.ApprovalPolicies.EnsureAutoApprovalPolicy
{
    internal class EnsureAutoApprovalPolicyCommandHandler : ICommandHandler<EnsureAutoApprovalPolicyCommand, int>
    {
        private readonly IApprovalPolicyRepository _approvalPolicyRepository;
        private readonly IApprovalPolicyIdentityService _approvalPolicyIdentityService;

        public EnsureAutoApprovalPolicyCommandHandler(
            IApprovalPolicyIdentityService approvalPolicyIdentityService, 
            IApprovalPolicyRepository approvalPolicyRepository)
        {
            _approvalPolicyIdentityService = approvalPolicyIdentityService;
            _approvalPolicyRepository = approvalPolicyRepository;
        }

        public async Task<int> Handle(EnsureAutoApprovalPolicyCommand request, CancellationToken cancellationToken)
        {
            ApprovalPolicy autoApproveApprovalPolicy = await _approvalPolicyRepository.GetAutoApproveApprovalPolicy(TenantId.Of(request.TenantId));
            // When a policy already exists, the handler returns early, so nothing is created or
            // added.
            if (autoApproveApprovalPolicy != null)
            {
                return autoApproveApprovalPolicy.Id.Value;
            }
            
            autoApproveApprovalPolicy = ApprovalPolicy.CreateAutoApprovalPolicy(_approvalPolicyIdentityService.NextPolicyId(), TenantId.Of(request.TenantId));
            _approvalPolicyRepository.Add(autoApproveApprovalPolicy);
            // The id can be read right after Add because NextPolicyId assigned it when the object
            // was built.
            return autoApproveApprovalPolicy.Id.Value;
        }
    }
}
