/*
 * Query asking for the details of one notification by its numeric id, answered with a
 * NotificationDetailsDto.
 */
using MivaVex.Point.Notifications.Core.Configuration;

namespace MivaVex.Point.Notifications.Core.Notification.Queries.GetNotificationDetails
{
    public class GetNotificationDetailsQuery : INotificationsQuery<NotificationDetailsDto>
    {
        public int Id { get; }

        public GetNotificationDetailsQuery(int id)
        {
            Id = id;
        }
    }
}
