/*
 * Read-side contract returning a details view of one notification by its numeric id.
 */
using System.Threading.Tasks;
using MivaVex.Point.Notifications.Core.Notification.Queries.GetNotificationDetails;

namespace MivaVex.Point.Notifications.Core.Notification
{
    public interface INotificationQueries
    {
        Task<NotificationDetailsDto> GetNotificationDetails(int id);
    }
}
