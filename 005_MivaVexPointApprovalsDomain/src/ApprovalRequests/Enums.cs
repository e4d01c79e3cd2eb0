/*
 * Status values for request stages, approver responses, requests and completions.
 */
namespace MivaVex.Point.Approvals.Domain.ApprovalRequests
{
    public enum ApprovalProcessStageStatusEnum
    {
        NotStarted = 0,
        Processing = 1,
        Canceled = 2,
        Approved = 3,
        Rejected = 4
    }

    public enum ApproverResponseStatusEnum
    {
        None = 0,
        Pending = 1,
        Approved = 2,
        Rejected = 3
    }

    /// <summary>
    /// Rejected is 3 and Approved is 4 here, the reverse of the stage enum. Values cannot be
    /// carried between the two enums by number.
    /// </summary>
    public enum ApprovalRequestStatusEnum
    {
        Created = 0,
        Processing = 1,
        Canceled = 2,
        Rejected = 3,
        Approved = 4
    }

    public enum ApprovalRequestCompletionStatusEnum
    {
        Approved = 0,
        /// <summary>
        /// Implicitly 1.
        /// </summary>
        Rejected
    }
}
