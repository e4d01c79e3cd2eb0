/*
 * Immutable query for all approval policies of one tenant, with a flag forwarded unchanged to
 * GetAll; the answer is a list of ApprovalPolicyDto rows.
 */
using System.Collections.Generic;
using MivaVex.Point.Application.SeedWork.Queries;
using MivaVex.Point.Approvals.Application.Configuration;

namespace MivaVex.Point.Approvals.Application.ApprovalPolicies.GetAllApprovalPolicies
{
    public class GetAllApprovalPoliciesQuery : IApprovalsQuery<List<ApprovalPolicyDto>>
    {
        public int TenantId { get; }
        public bool IncludeAutoApprovals { get; }

        public GetAllApprovalPoliciesQuery(int tenantId, bool includeAutoApprovals)
        {
            TenantId = tenantId;
            IncludeAutoApprovals = includeAutoApprovals;
        }
    }
}
