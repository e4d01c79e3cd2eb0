/*
 * Wraps an int as the typed id of an approver; the private constructor leaves Of as the only way
 * to create one.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.ApprovalRequests {
    public class ApproverId : TypedIdValueBase<int> {
        private ApproverId(int value) : base(value) {
        }
        public static ApproverId Of(int value) {
            return new ApproverId(value);
        }
    }
}
