/*
 * Parameterless command asking the module to dispatch every notification the repository returns as
 * pending.
 */
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Notifications.Core.Configuration;

namespace MivaVex.Point.Notifications.Core.Notification.Commands.DispatchPendingNotifications
{
    public class DispatchPendingNotificationsCommand : CommandBase, INotificationsCommand
    {
    }
}
