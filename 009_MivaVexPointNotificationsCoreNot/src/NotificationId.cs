/*
 * Typed int id for notifications. The constructor is protected, so code outside creates instances
 * through Of.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Notifications.Core.Notification
{
   public class NotificationId : TypedIdValueBase<int>
    {

        protected NotificationId(int value) : base(value)
        {
        }

        public static NotificationId Of(int value)
        {
            return new NotificationId(value);
        }
    }
}
