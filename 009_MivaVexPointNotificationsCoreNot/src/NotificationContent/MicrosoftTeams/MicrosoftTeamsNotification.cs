/*
 * Teams-specific notification content: the recipient, tenant, activity type, topic, preview text,
 * deep link and named parameter values, all compared by value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Notifications.Core.Notification.NotificationContent.MicrosoftTeams
{
    /// <summary>
    /// Value object contains strings which will be displayed in the notification card dialog.
    /// </summary>
    internal class MicrosoftTeamsNotification : NotificationContentBase
    {
        public string ActivityType { get; }
        public int RecipientId { get; }
        public int TenantId { get; }
        public MicrosoftTeamsNotificationTopic Topic { get; }
        public DeepLinkParams DeepLink { get; }
        public IReadOnlyDictionary<string, string> ParameterValues { get; }
        public string PreviewText { get; }

        public MicrosoftTeamsNotification(int tenantId, int recipientId, string activityType, MicrosoftTeamsNotificationTopic topic, string previewText, DeepLinkParams deepLink, IDictionary<string, string> parameterValues)
        {
            ActivityType = activityType;
            Topic = topic;
            PreviewText = previewText;
            // A null link is replaced by one with all four fields empty, so DeepLink is never
            // null.
            DeepLink = deepLink ?? new DeepLinkParams("", "", "", "");
            RecipientId = recipientId;
            TenantId = tenantId;
            // The parameters are copied into a new dictionary, so later changes to the caller's
            // dictionary do not show here. A null argument makes ToDictionary throw.
            ParameterValues = parameterValues.ToDictionary(x => x.Key, x => x.Value);
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return ActivityType;
            yield return RecipientId;
            yield return TenantId;
            yield return Topic;
            yield return DeepLink;
            // The count goes first, then the pairs in ordinal key order. Two dictionaries holding
            // the same pairs, added in different orders such as b then a versus a then b,
            // therefore yield the same component sequence.
            yield return ParameterValues.Count;
            yield return PreviewText;

            foreach (var pair in ParameterValues.OrderBy(x => x.Key, StringComparer.Ordinal))
            {
                yield return pair;
            }
        }
    }
}
