/*
 * Builds a Microsoft Teams notification with a preview and one parameter, dispatches it, maps it
 * onto a fresh EF notification row and back, and checks that id, state, tenant and the Teams
 * content all survive.
 */
using System.Collections.Generic;
using MivaVex.Point.Notifications.Core.Notification;
using MivaVex.Point.Notifications.Core.Notification.NotificationContent.MicrosoftTeams;
using MivaVex.Point.Notifications.Infrastructure.Notification;
using Xunit;
using EfNotification = MivaVex.SecurityManager.DataLayer.Notification;

namespace Security.Tests.PointInfrastructure
{
    public class NotificationMapperTests
    {
        [Fact]
        public void ANotificationComesBackFromItsRowWithItsTeamsContent()
        {
            // The 7 given here must come back as the recipient id.
            var content = MicrosoftTeamsNotificationBuilder.Create(1, 7, "approvalRequested")
                .WithPreview("Team A waits for you").WithParameters(new KeyValuePair<string, string>("requester", "Ann")).Build();
            var notification = new Notification(NotificationId.Of(4), NotificationTypeEnum.MicrosoftTeams,
                NotificationStateEnum.DispatchPending, content, 1);
            // Dispatch moves the state from DispatchPending to Dispatching, which is the state the
            // reloaded notification must carry.
            notification.Dispatch();
            var mapper = new NotificationMapper(PointRows.UnitOfWork());

            var row = new EfNotification();
            mapper.MapToEfDto(notification, row);
            var loaded = mapper.MapToDomainEntity(row);

            Assert.Equal((4, NotificationStateEnum.Dispatching, 1), (loaded.Id.Value, loaded.NotificationState, loaded.TenantId));
            var teams = Assert.IsType<MicrosoftTeamsNotification>(loaded.Content);
            Assert.Equal((7, "approvalRequested", "Team A waits for you"), (teams.RecipientId, teams.ActivityType, teams.PreviewText));
            // Parameters are looked up by key after the round trip, so the pair must survive under
            // its name.
            Assert.Equal("Ann", teams.ParameterValues["requester"]);
        }
    }
}
