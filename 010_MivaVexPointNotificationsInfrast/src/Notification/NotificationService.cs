/*
 * Dispatches a stored notification to its channel. DispatchNotification picks the handler by
 * notification type. For Microsoft Teams, it resolves the recipient and tenant Guids through the
 * identity client, builds a MicrosoftTeamsNotificationInfo and hands it to the Teams notifications
 * client for sending.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.Point.Notifications.Core.Notification;
using MivaVex.Point.Notifications.Core.Notification.NotificationContent.MicrosoftTeams;
using MivaVex.Point.Notifications.Infrastructure.Clients.Identity;
using MivaVex.Point.Notifications.Infrastructure.Clients.TeamNotifications;

namespace MivaVex.Point.Notifications.Infrastructure.Notification
{
    class NotificationService : INotificationService
    {
        private readonly IIdentityClient _identityClient;
        private readonly ITeamsNotificationsClient _teamsNotificationsClient;

        public NotificationService(IIdentityClient identityClient, ITeamsNotificationsClient teamsNotificationsClient)
        {
            _identityClient = identityClient;
            _teamsNotificationsClient = teamsNotificationsClient;
        }

        public async Task DispatchNotification(Core.Notification.Notification notification)
        {
            switch (notification.NotificationType)
            {
                case NotificationTypeEnum.MicrosoftTeams:
                    // The content is cast to MicrosoftTeamsNotification, so content of another
                    // class stored under this type throws InvalidCastException.
                    await dispatchMicrosoftTeamNotification((MicrosoftTeamsNotification)notification.Content);
                    break;
                default:
                    // Other notification types are not dispatched and throw
                    // NotImplementedException.
                    throw new NotImplementedException();
            }
        }

        private async Task dispatchMicrosoftTeamNotification(MicrosoftTeamsNotification notification)
        {
            var notificationInfo = await fromDomainNotification(notification, _identityClient);

            await _teamsNotificationsClient.Send(notificationInfo);
        }


        private static async Task<MicrosoftTeamsNotificationInfo> fromDomainNotification(MicrosoftTeamsNotification notification, IIdentityClient client)
        {
            // The recipient and tenant ids come from the content, and the two lookups run one
            // after the other. A null recipient result fails when its UserAadId is read below.
            var recipientDetails = await client.GetUserDetails(notification.RecipientId);
            var tenantDetails = await client.GetTenantDetails(notification.TenantId);

            // The parameter values are passed as an array to the params argument, where duplicate
            // keys throw.
            return new MicrosoftTeamsNotificationInfo(tenantDetails.TenantGuid, 
                    recipientDetails.UserAadId,
                    notification.ActivityType,
                    notification.Topic,
                    notification.PreviewText,
                    notification.DeepLink,
                    notification.ParameterValues.ToArray());
        }
    }
}
