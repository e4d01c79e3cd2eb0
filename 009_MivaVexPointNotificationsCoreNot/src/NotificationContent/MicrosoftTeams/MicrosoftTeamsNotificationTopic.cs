/*
 * Value object wrapping the topic string of a Teams notification, compared by its Value string
 * alone.
 */
using System.Collections.Generic;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Notifications.Core.Notification.NotificationContent.MicrosoftTeams
{
    internal class MicrosoftTeamsNotificationTopic : ValueObject
    {
        public string Value { get; }

        public MicrosoftTeamsNotificationTopic(string value)
        {
            Value = value;
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return Value;
        }
    }
}
