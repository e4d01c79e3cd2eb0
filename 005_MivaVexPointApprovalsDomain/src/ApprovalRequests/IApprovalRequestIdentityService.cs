/*
 * Contract for supplying the next ApprovalRequestId before a request is stored.
 */
namespace MivaVex.Point.Approvals.Domain.ApprovalRequests
{
    public interface IApprovalRequestIdentityService
    {
        ApprovalRequestId NexRequestId();
    }
}
