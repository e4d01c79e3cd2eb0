/*
 * Serves a read-only query for the approval requests of one item type within one tenant. The query
 * object carries the tenant and the item type. Its handler hands both straight to
 * IApprovalRequestQueries, which builds the ApprovalRequestDto rows, and adds no filtering,
 * sorting or checks of its own.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.Point.Application.SeedWork.Queries;
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;

namespace MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestsForItemType
{
    /// <summary>
    /// One row of the item-type listing; because ResolvedOn is nullable, a row may carry no
    /// resolution date at all.
    /// </summary>
    public class ApprovalRequestDto
    {
        public int Id { get; set; }

        public int ApprovableItemId { get; set; }

        public string ApprovableItemName { get; set; }

        public int RequestedById { get; set; }

        public System.DateTime RequestDate { get; set; }

        public System.DateTime? ResolvedOn { get; set; }

        public ApprovalRequestStatusEnum Status { get; set; }

        public IEnumerable<int> ApproverIds { get; set; }
    }

    public class GetApprovalRequestsForItemTypeQuery : IApprovalsQuery<IEnumerable<ApprovalRequestDto>>
    {
        public string ItemType { get; set; }

        public int TenantId { get; set; }
        public GetApprovalRequestsForItemTypeQuery(string itemType, int tenantId)
        {
            ItemType = itemType;
            TenantId = tenantId;
        }
    }

    public class GetApprovalRequestsForItemTypeQueryHandler : IQueryHandler<GetApprovalRequestsForItemTypeQuery, IEnumerable<ApprovalRequestDto>>
    {
        private readonly IApprovalRequestQueries _queries;

        public GetApprovalRequestsForItemTypeQueryHandler(IApprovalRequestQueries queries)
        {
            _queries = queries;
        }

        /// <summary>
        /// Returns the query service's task without awaiting it, so any exception from the lookup
        /// surfaces wherever the caller awaits the result; note the call takes the tenant first and
        /// the item type second, the reverse of the query's constructor.
        /// </summary>
        public Task<IEnumerable<ApprovalRequestDto>> Handle(GetApprovalRequestsForItemTypeQuery request, CancellationToken cancellationToken)
        {
            return _queries.GetApprovalRequestsForItemType(request.TenantId, request.ItemType);
        }
    }
}
