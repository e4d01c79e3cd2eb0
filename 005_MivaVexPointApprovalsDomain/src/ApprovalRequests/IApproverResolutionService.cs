/*
 * Contract that turns one ApproverRequirement into the approver ids it stands for, given the
 * tenant and the requester. It works asynchronously and may return several ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies.ApproverRequirements;
using MivaVex.Point.Approvals.Domain.Tenants;

namespace MivaVex.Point.Approvals.Domain.ApprovalRequests
{
    public interface IApproverResolutionService
    {
        Task<IEnumerable<ApproverId>> Resolve(TenantId tenantId, RequesterId requesterId,
            ApproverRequirement requirement);
    }
}
