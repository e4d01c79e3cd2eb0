/*
 * Handles a failed dispatch attempt. It loads the notification, throws ResourceMissingException if
 * it is absent, and lets the aggregate choose between another retry and the Failed state.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Application.SeedWork.Exceptions;

namespace MivaVex.Point.Notifications.Core.Notification.Commands.IncrementFailCount
{
    internal class IncrementFailCountCommandHandler : ICommandHandler<IncrementFailCountCommand>
    {
        private readonly INotificationRepository _notificationRepository;

        public IncrementFailCountCommandHandler(INotificationRepository notificationRepository)
        {
            _notificationRepository = notificationRepository;
        }

        public async Task<Unit> Handle(IncrementFailCountCommand request, CancellationToken cancellationToken)
        {
            var notification =
                await _notificationRepository.GetById(NotificationId.Of(request.NotificationId));

            if (notification == null)
                throw new ResourceMissingException("Notification", request.NotificationId);

            // With a limit of 3, a notification returns to DispatchPending after each of its first
            // three failures and becomes Failed on the fourth.
            notification.IncrementFailCount(request.ErrorMsg, 3);

            _notificationRepository.Update(notification);

            return Unit.Value;
        }
    }
}
