/*
 * Adds one pending Teams notification to a NotificationStore and dispatches it twice. It checks
 * that the notification ends up Dispatching with a single DispatchRequestedDomainEvent, and that
 * an id the store doesn't hold raises ResourceMissingException.
 */
using System.Linq;
using System.Threading.Tasks;
using MivaVex.Point.Application.SeedWork.Exceptions;
using MivaVex.Point.Notifications.Core.Notification;
using MivaVex.Point.Notifications.Core.Notification.Commands.DispatchNotification;
using MivaVex.Point.Notifications.Core.Notification.Events.DispatchRequested;
using MivaVex.Point.Notifications.Core.Notification.NotificationContent.MicrosoftTeams;
using Xunit;

namespace Security.Tests.PointApplications
{
    public class DispatchNotificationCommandHandlerTests
    {
        /// <summary>
        /// Internal so other tests can seed a pending notification. Returns its int id, 401 on a
        /// fresh store.
        /// </summary>
        internal static int AddPending(NotificationStore store)
        {
            var content = MicrosoftTeamsNotificationBuilder.Create(1, 7, "approvalRequested").WithParameters().Build();
            var notification = new Notification(store.GenerateNextId(), NotificationTypeEnum.MicrosoftTeams,
                NotificationStateEnum.DispatchPending, content, 1);
            store.Add(notification);
            return notification.Id.Value;
        }

        [Fact]
        public async Task ANotificationIsDispatchedOnceHoweverOftenItIsAsked()
        {
            var store = new NotificationStore();
            var id = AddPending(store);
            var handler = new DispatchNotificationCommandHandler(store);

            await handler.Handle(new DispatchNotificationCommand(id), default);
            // The second call must leave the state and events as the first left them.
            await handler.Handle(new DispatchNotificationCommand(id), default);

            Assert.Equal(NotificationStateEnum.Dispatching, store.Items[id].NotificationState);
            // Single throws if the repeated call raised a second event.
            var requested = Assert.IsType<DispatchRequestedDomainEvent>(store.Items[id].DomainEvents.Single());
            Assert.Equal(id, requested.NotificationId.Value);
            // 999 is never issued, since this store's ids start at 401.
            await Assert.ThrowsAsync<ResourceMissingException>(() => handler.Handle(new DispatchNotificationCommand(999), default));
        }
    }
}
