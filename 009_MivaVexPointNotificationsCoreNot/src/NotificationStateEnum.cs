namespace MivaVex.Point.Notifications.Core.Notification
{
    /// <summary>
    /// Represents the state of the notifications.
    /// DispatchPending: notification is waiting to be dispatched
    /// Dispatching: domain event was published and notification dispatching started
    /// Failed: notification reached number of max retries, dispatching failed
    /// Dispatched: notification was successfully dispatched
    /// </summary>
    public enum NotificationStateEnum
    {
        /// <summary>
        /// The numbers may be stored, so keep existing values unchanged.
        /// </summary>
        DispatchPending = 1,
        Dispatching = 2,
        Dispatched = 3,
        Failed = 4,
    }
}
