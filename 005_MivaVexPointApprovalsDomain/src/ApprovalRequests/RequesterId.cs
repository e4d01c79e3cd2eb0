/*
 * Wraps an int as the typed id of a requester; cancellation compares it with Equals.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.ApprovalRequests {
    public class RequesterId : TypedIdValueBase<int> {
        private RequesterId(int value) : base(value) {
        }
        public static RequesterId Of(int value) {
            return new RequesterId(value);
        }
    }
}
