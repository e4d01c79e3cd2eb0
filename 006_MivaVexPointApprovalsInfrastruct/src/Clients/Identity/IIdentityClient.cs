/*
 * Declares asynchronous identity lookups: a requester's user details, the point-admin approvers of
 * a tenant, and the approver who is a requester's manager.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MivaVex.Point.Approvals.Domain.Tenants;

namespace MivaVex.Point.Approvals.Infrastructure.Clients.Identity
{
	internal interface IIdentityClient
	{
		Task<UserDetails> GetUserDetails(RequesterId requesterId);

		Task<IEnumerable<ApproverId>> GetPointAdminApprovers(TenantId tenantId);

		Task<ApproverId> FindRequesterManager(RequesterId requesterId);
	}
}
