/*
 * Thrown by Notification when a requested state transition is not allowed.
 */
using System;

namespace MivaVex.Point.Notifications.Core.Notification
{
    [Serializable]
    public class NotificationInvalidStateException : Exception
    {
        public NotificationInvalidStateException(string message) : base(message)
        {
        }
    }
}
