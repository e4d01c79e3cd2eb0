/*
 * Requests the auto-approval policy of one tenant, which the handler creates when missing; the int
 * result is that policy's id.
 */
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.Point.Application.SeedWork.Commands;

namespace MivaVex.Point.Approvals.Application.ApprovalPolicies.EnsureAutoApprovalPolicy
{
    public class EnsureAutoApprovalPolicyCommand : CommandBase<int>, IApprovalsCommand<int>
    {
        public int TenantId { get; }

        public EnsureAutoApprovalPolicyCommand(int tenantId)
        {
            TenantId = tenantId;
        }
    }
}
