/*
 * Checks the retry rule for notifications. One pending notification in a NotificationStore is
 * dispatched and then marked failed four times in a row. The first three failures are expected to
 * return it to DispatchPending, and the fourth to leave it Failed. Both handlers share the one
 * store, so each dispatch sees the state that the previous failure left.
 */
using System.Threading.Tasks;
using MivaVex.Point.Notifications.Core.Notification;
using MivaVex.Point.Notifications.Core.Notification.Commands.DispatchNotification;
using MivaVex.Point.Notifications.Core.Notification.Commands.IncrementFailCount;
using Xunit;

namespace Security.Tests.PointApplications
{
    public class IncrementFailCountCommandHandlerTests
    {
        [Fact]
        public async Task AFailedSendIsRetriedThreeTimesThenTheNotificationFails()
        {
            var store = new NotificationStore();
            var id = DispatchNotificationCommandHandlerTests.AddPending(store);
            var dispatch = new DispatchNotificationCommandHandler(store);
            var fail = new IncrementFailCountCommandHandler(store);

            // Attempts 1 to 3 are retries and attempt 4 exhausts them, so the expected state flips
            // to Failed only when attempt equals 4.
            for (var attempt = 1; attempt <= 4; attempt++)
            {
                await dispatch.Handle(new DispatchNotificationCommand(id), default);
                await fail.Handle(new IncrementFailCountCommand(id, "timeout " + attempt), default);
                Assert.Equal(attempt < 4 ? NotificationStateEnum.DispatchPending : NotificationStateEnum.Failed,
                    store.Items[id].NotificationState);
            }

            // After four failures RetryCount is expected to be 3 and ErrorMsg to hold the last
            // message. A Failed notification is refused by dispatch with
            // NotificationInvalidStateException.
            Assert.Equal(3, store.Items[id].RetryCount);
            Assert.Equal("timeout 4", store.Items[id].ErrorMsg);
            await Assert.ThrowsAsync<NotificationInvalidStateException>(() => dispatch.Handle(new DispatchNotificationCommand(id), default));
        }
    }
}
