/*
 * Records one failed dispatch attempt for a notification, by numeric id, with the error message to
 * store. Being internal, it can be created only inside this assembly.
 */
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Notifications.Core.Configuration;

namespace MivaVex.Point.Notifications.Core.Notification.Commands.IncrementFailCount
{
    internal class IncrementFailCountCommand : CommandBase, INotificationsCommand
    {
        public int NotificationId { get; private set; }
        public string ErrorMsg { get; private set; }

        public IncrementFailCountCommand(int id, string errorMsg)
        {
            NotificationId = id;
            ErrorMsg = errorMsg;
        }
    }
}
