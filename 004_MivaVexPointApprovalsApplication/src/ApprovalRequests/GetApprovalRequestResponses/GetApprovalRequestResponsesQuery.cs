/*
 * Defines a query for the approver responses tied to an identifier of any type. Its handler
 * forwards that identifier to IApprovalRequestQueries.GetApprovalRequestResponses and returns the
 * resulting list of ApprovalRequestResponseDto. Unlike the details queries, this query carries no
 * user id, so no per-user value reaches the query service.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.Point.Application.SeedWork.Queries;
using MivaVex.Point.Approvals.Application.Configuration;

namespace MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestResponses
{
    public class GetApprovalRequestResponsesQuery : IApprovalsQuery<List<ApprovalRequestResponseDto>>
    {
        /// <summary>
        /// Typed object, so any kind of identifier is accepted; the handler does not check it for
        /// null.
        /// </summary>
        public object Identifier { get; }

        public GetApprovalRequestResponsesQuery(object identifier)
        {
            Identifier = identifier;
        }
    }

    internal class GetApprovalRequestResponsesQueryHandler : IQueryHandler<GetApprovalRequestResponsesQuery,
        List<ApprovalRequestResponseDto>>
    {
        private readonly IApprovalRequestQueries _approvalRequestQueries;

        public GetApprovalRequestResponsesQueryHandler(IApprovalRequestQueries approvalRequestQueries)
        {
            _approvalRequestQueries = approvalRequestQueries;
        }

        public Task<List<ApprovalRequestResponseDto>> Handle(
            GetApprovalRequestResponsesQuery request, 
            CancellationToken cancellationToken)
        {
            return _approvalRequestQueries.GetApprovalRequestResponses(request.Identifier);
        }
    }
}
