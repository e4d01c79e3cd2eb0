using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Notifications.Core.Notification.Events.DispatchRequested
{
    /// <summary>
    /// Internal domain event. Is published from notification entity when notification state changes to
    /// NotificationStateEnum.Dispatching. This event is handled by domain event handler, which in turn
    /// publishes integration event. 
    /// </summary>
    public class DispatchRequestedDomainEvent : DomainEvent
    {
        /// <summary>
        /// Carries only the id, so handlers reload the current notification instead of relying on a
        /// stale copy.
        /// </summary>
        public NotificationId NotificationId { get; private set; }

        public DispatchRequestedDomainEvent(NotificationId notificationId)
        {
            NotificationId = notificationId;
        }
    }
}
