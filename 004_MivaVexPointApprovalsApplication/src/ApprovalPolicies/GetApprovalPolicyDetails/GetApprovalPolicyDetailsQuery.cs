/*
 * Immutable query for the details of one approval policy by integer id, answered with an
 * ApprovalPolicyDetailsDto or a ResourceMissingException.
 */
using MediatR;
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.Point.Application.SeedWork.Queries;

namespace MivaVex.Point.Approvals.Application.ApprovalPolicies.GetApprovalPolicyDetails
{
    public class GetApprovalPolicyDetailsQuery : IApprovalsQuery<ApprovalPolicyDetailsDto>
    {
        public int PolicyId { get; }

        public GetApprovalPolicyDetailsQuery(int policyId)
        {
            PolicyId = policyId;
        }
    }
}
