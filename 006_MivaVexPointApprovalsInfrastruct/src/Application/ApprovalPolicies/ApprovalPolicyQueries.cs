/*
 * Reads one tenant's approval policies from the database and projects each into an
 * ApprovalPolicyDto. Each DTO carries the policy's identity and description, plus counts of its
 * active requests and stage definitions. The query filters and projects before ToList runs it.
 */
using System.Collections.Generic;
using System.Linq;
using MivaVex.Point.Approvals.Application.ApprovalPolicies;
using MivaVex.Point.Approvals.Application.ApprovalPolicies.GetAllApprovalPolicies;
using MivaVex.Point.Domain.SeedWork;
using MivaVex.Point.Infrastructure.Shared.Database;
using MivaVex.SecurityManager.DataLayer;

namespace MivaVex.Point.Approvals.Infrastructure.Application.ApprovalPolicies
{
	internal class ApprovalPolicyQueries : IApprovalPolicyQueries
	{
		private readonly PointDbContext _dbContext;

		public ApprovalPolicyQueries(PointDbContext dbContext)
		{
			_dbContext = dbContext;
		}

		public List<ApprovalPolicyDto> GetAll(int tenantId, bool includeAutoApprovals)
		{
			IQueryable<ApprovalPolicy> query = _dbContext.ApprovalPolicies.Where(x => x.TenantId == tenantId);

			// When includeAutoApprovals is false, policies with IsAutoApprove set are excluded;
			// otherwise all of the tenant's policies are kept.
			if (!includeAutoApprovals)
				query = query.Where(x => !x.IsAutoApprove);

			// A request counts as active when its Status equals Created or Processing; the enum
			// values are cast to int to match Status. No matching policies yields an empty list.
			return query.Select(x =>
				new ApprovalPolicyDto
				{
					Name = x.Name,
					PolicyId = x.Id,
					TenantId = x.TenantId,
					Description = x.Description,
					ActiveRequests = x.ApprovalRequests.Count(a => a.Status == (int)Approvals.Domain.ApprovalRequests.ApprovalRequestStatusEnum.Created || a.Status == (int)Approvals.Domain.ApprovalRequests.ApprovalRequestStatusEnum.Processing),
					ApprovalStagesCount = x.ApprovalStageDefinitions.Count,
				}).ToList();
		}
	}
}
