/*
 * Abstract value-object base type for the content a notification carries.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Notifications.Core.Notification.NotificationContent
{
    public abstract class NotificationContentBase : ValueObject
    {
        protected NotificationContentBase()
        {
        }
    }
}
