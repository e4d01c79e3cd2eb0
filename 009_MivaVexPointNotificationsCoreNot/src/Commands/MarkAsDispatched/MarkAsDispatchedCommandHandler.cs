/*
 * Handles a successful dispatch. It loads the notification, throws ResourceMissingException if it
 * is absent, switches it to Dispatched and passes it to the repository's Update.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Application.SeedWork.Exceptions;

namespace MivaVex.Point.Notifications.Core.Notification.Commands.MarkAsDispatched
{
    internal class MarkAsDispatchedCommandHandler : ICommandHandler<MarkAsDispatchedCommand>
    {
        private readonly INotificationRepository _notificationRepository;

        public MarkAsDispatchedCommandHandler(INotificationRepository notificationRepository)
        {
            _notificationRepository = notificationRepository;
        }

        public async Task<Unit> Handle(MarkAsDispatchedCommand request, CancellationToken cancellationToken)
        {
            var notification =
                await _notificationRepository.GetById(NotificationId.Of(request.NotificationId));

            if (notification == null)
                throw new ResourceMissingException("Notification", request.NotificationId);

            // Throws NotificationInvalidStateException unless the notification is currently
            // Dispatching, so a second success report for the same notification fails.
            notification.MarkAsDispatched();

            _notificationRepository.Update(notification);

            return Unit.Value;
        }
    }
}
