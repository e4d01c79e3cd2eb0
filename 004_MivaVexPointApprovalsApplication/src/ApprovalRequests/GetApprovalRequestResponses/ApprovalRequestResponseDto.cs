/*
 * Holds one approver's response status for one stage; the approval request responses query returns
 * a list of these.
 */
using MivaVex.Point.Approvals.Domain.ApprovalRequests;

namespace MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestResponses
{
    public class ApprovalRequestResponseDto
    {
        public int ApproverId { get; set; }
        public int StageId { get; set; }
        public ApproverResponseStatusEnum Status { get; set; }
    }
}
