/*
 * Lists the approval requests that concern one user, optionally narrowed by
 * ApprovalRequestsTypeEnum, which defaults to All. The handler fetches rows through
 * IApprovalRequestQueries and then orders them in memory. Requests still in Processing come first,
 * and each group is sorted newest first. ApprovalRequestsDto is the row shape handed back to
 * callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.Point.Application.SeedWork.Queries;
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MediatR;

namespace MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestsForUser
{
    public class ApprovalRequestsDto
    {
        public ApprovalRequestsTypeEnum Type { get; set; }
        
        // Core 
        public int RequestId { get; set; }
        public string RequestName { get; set; }
        public string RequestedBy { get; set; }
        public Guid? RequestedByAadId { get; set; }
        public DateTime RequestDate { get; set; }
        public ApprovalRequestStatusEnum Status { get; set; }
        /// <summary>
        /// The element type is Guid?, so individual entries in this sequence may be null.
        /// </summary>
        public IEnumerable<Guid?> SentToAadIds { get; set; }
        
        public string RequestItemType { get; set; }

        public bool CanBeResolved { get; set; }

        public ApprovalRequestItemPropertiesDto RequestItemProperties { get; set; }
    }

    public class ApprovalRequestItemPropertiesDto
    {
    }

    public class GetApprovalRequestsForUserQuery : IApprovalsQuery<IEnumerable<ApprovalRequestsDto>>
    {
        public GetApprovalRequestsForUserQuery(int userId, ApprovalRequestsTypeEnum type = ApprovalRequestsTypeEnum.All)
        {
            UserId = userId;
            Type = type;
        }

        public int UserId { get; set; }
        
        public ApprovalRequestsTypeEnum Type { get; set; }
    }

    public class GetApprovalRequestsForUserQueryHandler : IQueryHandler<GetApprovalRequestsForUserQuery, IEnumerable<ApprovalRequestsDto>>
    {
        private readonly IApprovalRequestQueries _approvalRequestQueries;

        public GetApprovalRequestsForUserQueryHandler(IApprovalRequestQueries approvalRequestQueries)
        {
            _approvalRequestQueries = approvalRequestQueries;
        }

        public async Task<IEnumerable<ApprovalRequestsDto>> Handle(GetApprovalRequestsForUserQuery request, CancellationToken cancellationToken)
        {
            IEnumerable<ApprovalRequestsDto> requests = await _approvalRequestQueries.GetApprovalRequests(request.UserId, request.Type);

            // OrderBy on a bool puts false before true, so rows whose Status is Processing
            // (comparison false) lead and all others follow. For example, Processing from day 1,
            // another status from day 5 and Processing from day 3 come out as day 3, day 1, day 5.
            // The sort is deferred and runs when the caller enumerates the result.
            return requests.OrderBy(x => x.Status != ApprovalRequestStatusEnum.Processing).ThenByDescending(x => x.RequestDate);
        }
    }
}
