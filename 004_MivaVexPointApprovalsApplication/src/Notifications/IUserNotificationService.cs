/*
 * Sends user notifications for three approval events: a request waiting on an approver, and a
 * request approved or rejected, where the last two take the requester and item but no approver.
 */
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MivaVex.Point.Approvals.Domain.Tenants;
using System.Threading.Tasks;

namespace MivaVex.Point.Approvals.Application.Notifications
{
    internal interface IUserNotificationService
    {
        Task SendApprovalRequestedNotification(TenantId tenantId, ApprovalRequestId approvalRequestId,
            RequesterId requesterId, ApproverId approverId, ApprovableItem item);
        Task SendRequestApprovedNotification(TenantId tenantId, ApprovalRequestId approvalRequestId,
            RequesterId requesterId, ApprovableItem item);
        Task SendRequestRejectedNotification(TenantId tenantId, ApprovalRequestId approvalRequestId,
            RequesterId requesterId, ApprovableItem item);
    }
}
