/*
 * Holds an immutable, ready-to-send Teams notification, which TeamsNotificationsClient turns into
 * a Graph request. It carries directory Guids instead of numeric ids, together with the content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.Point.Notifications.Core.Notification.NotificationContent.MicrosoftTeams;

namespace MivaVex.Point.Notifications.Infrastructure.Clients.TeamNotifications
{
    class MicrosoftTeamsNotificationInfo
    {
        public string ActivityType { get; }
        public Guid RecipientAadId { get; }
        public Guid TenantAadId { get; }
        public MicrosoftTeamsNotificationTopic Topic { get; }

        public DeepLinkParams DeepLink { get; }

        public IReadOnlyDictionary<string, string> ParameterValues { get; }
        public string PreviewText { get; }

        internal MicrosoftTeamsNotificationInfo(Guid tenantAadId,
            Guid recipientAadId, string activityType,
            MicrosoftTeamsNotificationTopic topic,
            string previewText,
            DeepLinkParams deepLinkParams,
            params KeyValuePair<string, string>[] parameters)
        {
            ActivityType = activityType;
            Topic = topic;
            PreviewText = previewText;
            // A null deep link becomes one with four empty strings, so link building still yields
            // the bare entity URL with no query.
            DeepLink = deepLinkParams ?? new DeepLinkParams("", "", "", "");
            RecipientAadId = recipientAadId;
            TenantAadId = tenantAadId;

            // Parameter keys must be unique, because a duplicate key makes ToDictionary throw
            // ArgumentException.
            ParameterValues = parameters.ToDictionary(x => x.Key, x => x.Value);
        }
    }
}
