/*
 * Checks the order of effects when SendMicrosoftTeamNotificationCommandHandler takes a Teams
 * notification. One NotificationStore fills all three of the handler's dependencies and logs each
 * call. The test therefore sees the notification added, the change committed and only then a
 * DispatchNotificationCommand executed for the new id. The saved notification must be
 * DispatchPending and carry the command's Teams content.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.Point.Notifications.Core.Notification;
using MivaVex.Point.Notifications.Core.Notification.Commands.DispatchNotification;
using MivaVex.Point.Notifications.Core.Notification.Commands.SendNotification.MicrosoftTeams;
using MivaVex.Point.Notifications.Core.Notification.NotificationContent.MicrosoftTeams;
using Xunit;

namespace Security.Tests.PointApplications
{
    public class SendMicrosoftTeamNotificationCommandHandlerTests
    {
        [Fact]
        public async Task TheNotificationIsSavedPendingBeforeItsDispatchIsAsked()
        {
            var store = new NotificationStore();
            // The same store instance is passed three times, so a single Log records the calls
            // made through every dependency in one sequence.
            var handler = new SendMicrosoftTeamNotificationCommandHandler(store, store, store);

            var id = await handler.Handle(new SendMicrosoftTeamsNotificationCommand(1, 7, "approvalRequested", "Approval",
                "Please approve", "requests", "Requests", "", "", new Dictionary<string, string> { { "name", "Team A" } }), default);

            // The exact order matters: the commit comes before the dispatch command, so dispatch
            // can only be asked for a notification that is already saved.
            Assert.Equal(new[] { "Add " + id, "Commit", "Execute DispatchNotificationCommand" }, store.Log);
            Assert.Equal(id, ((DispatchNotificationCommand) store.Commands.Single()).NotificationId);

            var notification = store.Items[id];
            Assert.Equal(NotificationStateEnum.DispatchPending, notification.NotificationState);
            Assert.Equal(NotificationTypeEnum.MicrosoftTeams, notification.NotificationType);
            // The content is expected to keep recipient 7, the topic, the deep link entity id and
            // the parameter values given in the command.
            var content = Assert.IsType<MicrosoftTeamsNotification>(notification.Content);
            Assert.Equal(7, content.RecipientId);
            Assert.Equal("Approval", content.Topic.Value);
            Assert.Equal("requests", content.DeepLink.EntityId);
            Assert.Equal("Team A", content.ParameterValues["name"]);
        }
    }
}
