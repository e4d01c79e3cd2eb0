/*
 * Declares an empty internal class with no members or behavior.
 */
namespace MivaVex.Point.Approvals.Domain.ApprovalRequests {
    internal class ApprovalStageStarted {
    }
}
