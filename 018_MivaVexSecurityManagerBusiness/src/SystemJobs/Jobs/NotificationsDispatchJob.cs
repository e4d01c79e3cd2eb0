/*
 * Asks the notifications module to dispatch pending notifications by sending it a
 * DispatchPendingNotificationsCommand, and blocks until the command completes.
 */
using MivaVex.Point.Notifications.Core.Configuration;
using MivaVex.Point.Notifications.Core.Notification.Commands.DispatchPendingNotifications;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;

namespace MivaVex.SecurityManager.Business.SystemJobs.Jobs
{
    public class NotificationsDispatchJob : IJob
    {
        private readonly INotificationsModule _notificationsModule;

        public NotificationsDispatchJob(INotificationsModule notificationsModule)
        {
            _notificationsModule = notificationsModule;
        }

        public void Execute()
        {
            var command = new DispatchPendingNotificationsCommand();
            // GetResult rethrows any exception from the command to the caller of Execute.
            _notificationsModule.ExecuteCommand(command)
                .GetAwaiter().GetResult();
        }
    }
}
