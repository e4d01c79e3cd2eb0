/*
 * Records one approver's answer within a stage: its status, the UTC time of the answer and a
 * comment. It has no setters and is compared by all four values, so stages change a response by
 * replacing it. Unanswered responses carry a null time and comment.
 */
using System;
using System.Collections.Generic;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.ApprovalRequests {
    public class ApproverResponse : ValueObject {
        public ApproverId ApproverId { get; }
        public ApproverResponseStatusEnum Status { get; }
        public DateTime? ResolvedOn { get; }
        public string Comment { get; }

        public ApproverResponse(ApproverId approverId, ApproverResponseStatusEnum status, DateTime? resolvedOn,
            string comment) {
            ApproverId = approverId;
            Status = status;
            ResolvedOn = resolvedOn;
            Comment = comment;
        }

        protected override IEnumerable<object> GetEqualityComponents() {
            yield return ApproverId;
            yield return Status;
            yield return ResolvedOn;
            yield return Comment;
        }
    }
}
