/*
 * Wraps an int as the typed identity of an approval request, created through Of.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.ApprovalRequests {
    public class ApprovalRequestId : TypedIdValueBase<int> {
        private ApprovalRequestId(int value) : base(value) {
        }

        public static ApprovalRequestId Of(int value) {
            return new ApprovalRequestId(value);
        }
    }
}
