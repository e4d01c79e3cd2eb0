/*
 * Persistence contract for Notification aggregates: lookup by typed id, the pending set, id
 * generation, and adding and updating entities.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.Point.Notifications.Core.Notification
{
    public interface INotificationRepository
    {
        Task<IEnumerable<Notification>> GetAllPendingNotifications();
        Task<Notification> GetById(NotificationId id);
        NotificationId GenerateNextId();
        void Add(Notification entity);
        void Update(Notification entity);
    }
}
