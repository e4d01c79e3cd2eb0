/*
 * Turns one approver requirement into the concrete approver ids for a request. A specific-person
 * requirement yields its single id, and a point-admin requirement asks the identity client for the
 * tenant's admin approvers. A manager requirement looks up the requester's manager and uses the
 * requirement's fallback when no manager is found. Any other requirement type throws
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies.ApproverRequirements;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MivaVex.Point.Approvals.Domain.Tenants;
using MivaVex.Point.Approvals.Infrastructure.Clients.Identity;

namespace MivaVex.Point.Approvals.Infrastructure.Domain.ApprovalRequests
{
    internal class ApproverResolutionService : IApproverResolutionService
    {
        private readonly IIdentityClient _identityClient;

        public ApproverResolutionService(IIdentityClient identityClient)
        {
            _identityClient = identityClient;
        }

        public async Task<IEnumerable<ApproverId>> Resolve(TenantId tenantId, RequesterId requesterId,
            ApproverRequirement requirement)
        {
            return requirement switch
            {
                SpecificPersonApproverRequirement req => new List<ApproverId> { req.ApproverId },
                ApproveByManagerRequirement manager => await getManagerId(requesterId, manager),
                ApproveByPointAdminRequirement => await _identityClient.GetPointAdminApprovers(tenantId),
                _ => throw new NotSupportedException($"{requirement.Type} is currently not supported")
            };
        }

        /// <summary>
        /// If a manager is found, the result is just that manager. If not, the result is the
        /// fallback id when one is set, or else an empty list, so a requester with no manager and
        /// no fallback ends up with no approvers for that stage.
        /// </summary>
        private async Task<List<ApproverId>> getManagerId(RequesterId requesterId,
            ApproveByManagerRequirement approverRequirement)
        {
            var managerId = await _identityClient.FindRequesterManager(requesterId);

            if (managerId == null && approverRequirement.FallbackApproverId != null)
                return new List<ApproverId> { ApproverId.Of(approverRequirement.FallbackApproverId.Value) };

            if (managerId == null) return new List<ApproverId>();

            return new List<ApproverId> { ApproverId.Of(managerId.Value) };
        }
    }
}
