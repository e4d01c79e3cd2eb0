/*
 * Flags choosing which approval requests to list; All combines Received 1 and Sent 2 into 3.
 */
using System;

namespace MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestsForUser
{
    [Flags]
    public enum ApprovalRequestsTypeEnum
    {
        Received = 1,
        Sent = 2,
        All = Received | Sent,
    }
}
