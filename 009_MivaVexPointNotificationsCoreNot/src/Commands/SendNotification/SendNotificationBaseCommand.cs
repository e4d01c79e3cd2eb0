/*
 * Common base for send requests. It holds the tenant id. Through CommandBase<int> and
 * INotificationsCommand<int>, the module returns an int, which the base handler sets to the new
 * notification's id.
 */
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Domain.SeedWork;
using MivaVex.Point.Notifications.Core.Configuration;
using MivaVex.Point.Notifications.Core.Notification.NotificationContent;

namespace MivaVex.Point.Notifications.Core.Notification.Commands.SendNotification
{
    public abstract class SendNotificationBaseCommand : CommandBase<int>, INotificationsCommand<int>
    {
        public int TenantId { get; private set; }

        protected SendNotificationBaseCommand(int tenantId)
        {
            TenantId = tenantId;
        }
    }
}
