/*
 * Read-side contract that lists a tenant's policies as ApprovalPolicyDto rows, with a flag about
 * auto-approval policies.
 */
using System.Collections.Generic;
using MivaVex.Point.Approvals.Application.ApprovalPolicies.GetAllApprovalPolicies;

namespace MivaVex.Point.Approvals.Application.ApprovalPolicies
{
    internal interface IApprovalPolicyQueries
    {
        List<ApprovalPolicyDto> GetAll(int tenantId, bool includeAutoApprovals);
    }
}
