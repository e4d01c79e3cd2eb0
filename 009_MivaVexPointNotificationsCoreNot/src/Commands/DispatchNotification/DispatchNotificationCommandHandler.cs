/*
 * Handles a dispatch command. It resolves the notification by typed id, asks the aggregate to
 * start dispatching, and hands the changed aggregate to the repository's Update. A missing id is
 * an error rather than a no-op.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Application.SeedWork.Exceptions;

namespace MivaVex.Point.Notifications.Core.Notification.Commands.DispatchNotification
{
    internal class DispatchNotificationCommandHandler : ICommandHandler<DispatchNotificationCommand>
    {
        private readonly INotificationRepository _notificationRepository;

        public DispatchNotificationCommandHandler(INotificationRepository notificationRepository)
        {
            _notificationRepository = notificationRepository;
        }

        public async Task<Unit> Handle(DispatchNotificationCommand request, CancellationToken cancellationToken)
        {
            var notification =
                await _notificationRepository.GetById(NotificationId.Of(request.NotificationId));

            if (notification == null)
                throw new ResourceMissingException("Notification", request.NotificationId);

            // Repeating the command on a notification that is already Dispatching or Dispatched
            // changes nothing, because Dispatch returns early in those states.
            notification.Dispatch();

            _notificationRepository.Update(notification);

            return Unit.Value;
        }
    }
}
