/*
 * Shared send pipeline: a subclass supplies the content mapping and the notification type, and
 * Handle does the rest. Handle builds a new Notification in DispatchPending with a
 * repository-generated id and the request's tenant, adds it and commits the unit of work. It then
 * runs a DispatchNotificationCommand for that id through the module and returns the id.
 */
using System.Threading;
using System.Threading.Tasks;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Domain.SeedWork;
using MivaVex.Point.Notifications.Core.Configuration;
using MivaVex.Point.Notifications.Core.Notification.Commands.DispatchNotification;
using MivaVex.Point.Notifications.Core.Notification.NotificationContent;

namespace MivaVex.Point.Notifications.Core.Notification.Commands.SendNotification
{
    public abstract class SendNotificationBaseCommandHandler<TCommand> : ICommandHandler<TCommand, int>
        where TCommand : SendNotificationBaseCommand
    {
        protected readonly INotificationsModule _module;
        protected readonly IUnitOfWork _unitOfWork;
        protected readonly INotificationRepository _notificationRepository;

        protected SendNotificationBaseCommandHandler(INotificationRepository notificationRepository,
            INotificationsModule module, IUnitOfWork unitOfWork)
        {
            _notificationRepository = notificationRepository;
            _module = module;
            _unitOfWork = unitOfWork;
        }

        public async Task<int> Handle(TCommand request, CancellationToken cancellationToken)
        {
            var notificationContent = await MapNotificationContent(request);

            var notificationId = _notificationRepository.GenerateNextId();

            var notification = new Notification(
                notificationId,
                NotificationType,
                NotificationStateEnum.DispatchPending,
                notificationContent,
                request.TenantId
                );

            _notificationRepository.Add(notification);
            // The commit comes before the dispatch command so the notification is stored when that
            // command's handler looks it up by id.
            await _unitOfWork.Commit();

            await _module.ExecuteCommand(new DispatchNotificationCommand(notificationId.Value));

            return notificationId.Value;
        }

        /// <summary>
        /// MapNotificationContent is called first in Handle, before an id is generated or anything
        /// is added, so a mapping failure adds no notification.
        /// </summary>
        public abstract Task<NotificationContentBase> MapNotificationContent(TCommand command);
        public abstract NotificationTypeEnum NotificationType { get; }
    }
}
