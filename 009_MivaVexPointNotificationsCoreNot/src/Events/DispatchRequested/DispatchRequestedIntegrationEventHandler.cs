/*
 * Performs the actual send for a notification whose dispatch was requested. It loads the
 * notification, passes it to the notification service, and reports the outcome back as a command
 * through the notifications module. One Handle method serves both the integration event and the
 * event bus handler interfaces. Success leads to MarkAsDispatched. Any exception from sending or
 * from that command is caught and becomes an IncrementFailCount carrying the exception's message.
 */
using System;
using System.Threading.Tasks;
using MivaVex.Point.Application.SeedWork.Exceptions;
using MivaVex.Point.Notifications.Core.Configuration;
using MivaVex.Point.Notifications.Core.Notification.Commands.IncrementFailCount;
using MivaVex.Point.Notifications.Core.Notification.Commands.MarkAsDispatched;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.Point.Notifications.Core.Notification.Events.DispatchRequested
{
    /// <summary>
    /// Delegates actual notification dispatching to notification service
    /// </summary>
    internal class DispatchRequestedIntegrationEventHandler : IIntegrationEventHandler<DispatchRequestedIntegrationEvent>, IEventBusHandler<DispatchRequestedIntegrationEvent>
    {
        private readonly INotificationRepository _notificationRepository;
        private readonly INotificationService _notificationService;
        private readonly INotificationsModule _notificationsModule;

        public DispatchRequestedIntegrationEventHandler(INotificationRepository notificationRepository, INotificationService notificationService, INotificationsModule notificationsModule)
        {
            _notificationRepository = notificationRepository;
            _notificationService = notificationService;
            _notificationsModule = notificationsModule;
        }

        public async Task Handle(DispatchRequestedIntegrationEvent @event)
        {
            var notification = await _notificationRepository.GetById(NotificationId.Of(@event.NotificationId));

            // This is thrown outside the try, so a missing notification propagates to the caller
            // instead of being counted as a failed attempt.
            if (notification == null)
                throw new ResourceMissingException("Notification", @event.NotificationId);

            try
            {
                await _notificationService.DispatchNotification(notification);
                await _notificationsModule.ExecuteCommand(new MarkAsDispatchedCommand(notification.Id.Value));
            }
            catch (Exception ex)
            {
                // Exceptions thrown by this command itself are not caught and leave Handle.
                await _notificationsModule.ExecuteCommand(new IncrementFailCountCommand(notification.Id.Value, ex.Message));
            }
        }
    }
}
