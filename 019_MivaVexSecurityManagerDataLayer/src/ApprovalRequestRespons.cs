/*
 * Records one approver's answer within a stage of an approval request, identified by the request,
 * stage and approver ids, with a byte status, an optional resolution time and a comment.
 */
using System;

namespace MivaVex.SecurityManager.DataLayer
{
    public class ApprovalRequestRespons
    {
        public int RequestId { get; set; }
        public int StageId { get; set; }
        public int ApproverId { get; set; }
        public byte Status { get; set; }
        public DateTime? ResolvedOn { get; set; }
        public string Comment { get; set; }

        public virtual ApprovalRequestProcessStage ApprovalRequestProcessStage { get; set; }
        public virtual ApprovalRequest ApprovalRequest { get; set; }
        public virtual Principal Principal { get; set; }
    }
}
