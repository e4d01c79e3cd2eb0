/*
 * Answers the policy list query by passing its tenant id and auto-approval flag straight to
 * IApprovalPolicyQueries.GetAll, with no filtering or mapping here.
 */
using MediatR;
using MivaVex.Point.Application.SeedWork.Queries;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.Point.Approvals.Application.ApprovalPolicies.GetAllApprovalPolicies
{
    internal class GetAllApprovalPoliciesHandler : IQueryHandler<GetAllApprovalPoliciesQuery, List<ApprovalPolicyDto>>
    {
        private readonly IApprovalPolicyQueries _queries;

        public GetAllApprovalPoliciesHandler(IApprovalPolicyQueries queries)
        {
            _queries = queries;
        }

        public Task<List<ApprovalPolicyDto>> Handle(GetAllApprovalPoliciesQuery query, CancellationToken cancellationToken)
        {
            // GetAll is synchronous, so its list is wrapped in an already completed task.
            return Task.FromResult(_queries.GetAll(query.TenantId, query.IncludeAutoApprovals));
        }
    }
}
