/*
 * Sends one prepared Teams activity notification asynchronously.
 */
using System.Threading.Tasks;

namespace MivaVex.Point.Notifications.Infrastructure.Clients.TeamNotifications
{
    interface ITeamsNotificationsClient
    {
        Task Send(MicrosoftTeamsNotificationInfo notification);
    }
}
