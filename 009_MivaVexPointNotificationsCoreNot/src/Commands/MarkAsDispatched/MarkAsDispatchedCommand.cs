/*
 * Reports that a notification's dispatch succeeded, identified by its numeric id. Being internal,
 * it is created only within this assembly.
 */
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Notifications.Core.Configuration;

namespace MivaVex.Point.Notifications.Core.Notification.Commands.MarkAsDispatched
{
    internal class MarkAsDispatchedCommand : CommandBase, INotificationsCommand
    {
        public int NotificationId { get; private set; }

        public MarkAsDispatchedCommand(int id)
        {
            NotificationId = id;
        }
    }
}
