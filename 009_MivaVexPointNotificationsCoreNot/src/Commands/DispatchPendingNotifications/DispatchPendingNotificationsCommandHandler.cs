/*
 * Sweeps pending notifications. It fetches them from the repository in one call. For each one it
 * runs a separate DispatchNotificationCommand through the notifications module rather than
 * dispatching inline, so each goes through the same handler as a single dispatch.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Notifications.Core.Configuration;
using MivaVex.Point.Notifications.Core.Notification.Commands.DispatchNotification;

namespace MivaVex.Point.Notifications.Core.Notification.Commands.DispatchPendingNotifications
{
    internal class DispatchPendingNotificationsCommandHandler : ICommandHandler<DispatchPendingNotificationsCommand>
    {
        private readonly INotificationRepository _notificationRepository;
        private readonly INotificationsModule _notificationsModule;

        public DispatchPendingNotificationsCommandHandler(INotificationRepository notificationRepository, INotificationsModule notificationsModule)
        {
            _notificationRepository = notificationRepository;
            _notificationsModule = notificationsModule;
        }

        public async Task<Unit> Handle(DispatchPendingNotificationsCommand request, CancellationToken cancellationToken)
        {
            var pendingNotifications = await _notificationRepository.GetAllPendingNotifications();

            foreach (var notification in pendingNotifications)
            {
                // Commands are awaited one at a time. An exception from one of them leaves the
                // loop, so later notifications in the list are not dispatched in this run. An
                // empty list returns at once.
                await _notificationsModule.ExecuteCommand(new DispatchNotificationCommand(notification.Id.Value));
            }

            return Unit.Value;
        }
    }
}
