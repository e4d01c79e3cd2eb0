/*
 * Carries the numeric id of one notification to dispatch; it is run through the notifications
 * module, and its handler loads and dispatches that notification.
 */
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Notifications.Core.Configuration;

namespace MivaVex.Point.Notifications.Core.Notification.Commands.DispatchNotification
{
    public class DispatchNotificationCommand : CommandBase, INotificationsCommand
    {
        public int NotificationId { get; }

        public DispatchNotificationCommand(int notificationId)
        {
            NotificationId = notificationId;
        }
    }
}
