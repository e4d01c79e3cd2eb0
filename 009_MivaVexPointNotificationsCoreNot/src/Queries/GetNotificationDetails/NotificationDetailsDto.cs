/*
 * Read model returned for a notification's details: its numeric id, current state and retry count,
 * set once through the constructor.
 */
namespace MivaVex.Point.Notifications.Core.Notification.Queries.GetNotificationDetails
{
    public class NotificationDetailsDto
    {
        public int Id { get; private set; }
        public NotificationStateEnum State { get; private set; }
        public int RetryCount { get; private set; }

        public NotificationDetailsDto(int id, NotificationStateEnum state, int retryCount)
        {
            Id = id;
            State = state;
            RetryCount = retryCount;
        }
    }
}
