/*
 * Defines the rule codes and messages raised through BrokenBusinessRuleException when an inactive
 * request is approved or rejected, or when a comment is too long.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.ApprovalRequests {
    internal static class BusinessRules {
        public static readonly BusinessRule CannotApproveNonActiveRequest = new("CannotApproveNonActiveRequest",
            "Cannot approve inactive request");

        public static readonly BusinessRule CannotRejectNonActiveRequest = new("CannotRejectNonActiveRequest",
            "Cannot reject inactive request");

        public static readonly BusinessRule ResolveCommentTooLong = new("ResolveCommentTooLong",
            "Comment is too long");
    }
}
