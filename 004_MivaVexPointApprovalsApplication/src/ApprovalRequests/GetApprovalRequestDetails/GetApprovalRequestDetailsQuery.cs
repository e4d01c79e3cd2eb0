/*
 * Defines a query for one approval request's details by request id and user id. Its handler
 * forwards both values unchanged to IApprovalRequestQueries.GetDetails and returns that task. No
 * validation or null check happens here, so a missing request yields whatever GetDetails returns
 * or throws.
 */
using System.Threading;
using System.Threading.Tasks;
using MivaVex.Point.Application.SeedWork.Queries;
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;

namespace MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestDetails
{
    public class GetApprovalRequestDetailsQuery : IApprovalsQuery<ApprovalRequestDetailsDto>
    {
        public int RequestId { get; }
        public int UserId { get; }

        public GetApprovalRequestDetailsQuery(
            int requestId,
            int userId)
        {
            RequestId = requestId;
            UserId = userId;
        }
    }

    internal class GetApprovalRequestDetailsQueryHandler : IQueryHandler<GetApprovalRequestDetailsQuery,
        ApprovalRequestDetailsDto>
    {
        private readonly IApprovalRequestQueries _approvalRequestQueries;

        public GetApprovalRequestDetailsQueryHandler(IApprovalRequestQueries approvalRequestQueries)
        {
            _approvalRequestQueries = approvalRequestQueries;
        }

        public Task<ApprovalRequestDetailsDto> Handle(
            GetApprovalRequestDetailsQuery request,
            CancellationToken cancellationToken)
        {
            // The task is returned as is, without async/await, so a fault inside it reaches the
            // caller only when the caller awaits it.
            return _approvalRequestQueries.GetDetails(request.RequestId, request.UserId);
        }
    }
}
