/*
 * Handles the item-based details query by passing its type, identifier and user id straight to the
 * three-argument GetDetails overload of IApprovalRequestQueries and returning that task; it makes
 * no checks of its own.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.Point.Application.SeedWork.Queries;
using MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestDetails;

namespace MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestDetailsForItem
{
    internal class GetApprovalRequestDetailsForItemQueryHandler : IQueryHandler<
        GetApprovalRequestDetailsForItemQuery, ApprovalRequestDetailsDto>
    {
        private readonly IApprovalRequestQueries _approvalRequestQueries;

        public GetApprovalRequestDetailsForItemQueryHandler(IApprovalRequestQueries approvalRequestQueries)
        {
            _approvalRequestQueries = approvalRequestQueries;
        }

        public Task<ApprovalRequestDetailsDto> Handle(
            GetApprovalRequestDetailsForItemQuery request, CancellationToken cancellationToken)
        {
            // Identifier stays typed object, so the query service must cope with whatever runtime
            // type the caller supplied.
            return _approvalRequestQueries.GetDetails(request.Type, request.Identifier, request.UserId);
        }
    }
}
