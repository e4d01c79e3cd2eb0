/*
 * Contract for the component that performs the actual delivery of a notification.
 */
using System.Threading.Tasks;

namespace MivaVex.Point.Notifications.Core.Notification
{
    public interface INotificationService
    {
        Task DispatchNotification(Notification notification);
    }
}
