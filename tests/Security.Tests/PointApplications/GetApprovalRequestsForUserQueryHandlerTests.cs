/*
 * Feeds the query handler four fixed rows and checks its ordering: requests still Processing come
 * first, then the rest, each group newest first by RequestDate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.Point.Approvals.Application.ApprovalRequests;
using MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestDetails;
using MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestResponses;
using MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestsForItemType;
using MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestsForUser;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using Xunit;

namespace Security.Tests.PointApplications
{
    public class GetApprovalRequestsForUserQueryHandlerTests
    {
        // The read side (part 006) queries SQL Server; this one serves a fixed list.
        private class Requests : IApprovalRequestQueries
        {
            /// <summary>
            /// Returned for any userId and type, so the handler's own sorting is all that orders
            /// the result.
            /// </summary>
            public List<ApprovalRequestsDto> Rows;
            public Task<IEnumerable<ApprovalRequestsDto>> GetApprovalRequests(int userId, ApprovalRequestsTypeEnum type) =>
                Task.FromResult<IEnumerable<ApprovalRequestsDto>>(Rows);
            /// <summary>
            /// Not used by this handler; throwing makes any call fail the test.
            /// </summary>
            public Task<ApprovalRequestDetailsDto> GetDetails(int approvalRequestId, int userId) => throw new NotSupportedException();
            public Task<ApprovalRequestDetailsDto> GetDetails(string type, object itemIdentifier, int userId) => throw new NotSupportedException();
            public Task<List<ApprovalRequestResponseDto>> GetApprovalRequestResponses(object requestId) => throw new NotSupportedException();
            public Task<IEnumerable<ApprovalRequestDto>> GetApprovalRequestsForItemType(int tenantId, string itemType) => throw new NotSupportedException();
        }

        /// <summary>
        /// Builds a row dated the given day of January 2024.
        /// </summary>
        private static ApprovalRequestsDto row(int id, ApprovalRequestStatusEnum status, int day) =>
            new ApprovalRequestsDto { RequestId = id, Status = status, RequestDate = new DateTime(2024, 1, day) };

        [Fact]
        public async Task RequestsInProcessComeFirstThenTheNewest()
        {
            var queries = new Requests
            {
                Rows = new List<ApprovalRequestsDto>
                {
                    row(1, ApprovalRequestStatusEnum.Approved, 20),
                    row(2, ApprovalRequestStatusEnum.Processing, 5),
                    row(3, ApprovalRequestStatusEnum.Rejected, 25),
                    row(4, ApprovalRequestStatusEnum.Processing, 10),
                }
            };

            var result = await new GetApprovalRequestsForUserQueryHandler(queries).Handle(new GetApprovalRequestsForUserQuery(7), default);

            // Traced: Processing rows 4 (10 Jan) and 2 (5 Jan) lead, newest first. Then come 3 (25
            // Jan) and 1 (20 Jan), even though both are newer than either Processing row.
            Assert.Equal(new[] { 4, 2, 3, 1 }, result.Select(x => x.RequestId));
        }
    }
}
