/*
 * Request to send one Microsoft Teams notification. It carries the tenant through the base
 * command, plus the recipient, activity type, topic and preview text, entity and sub-entity ids
 * and labels for a deep link, and named parameter values. All values are plain strings and ints;
 * turning them into notification content is left to a concrete handler's MapNotificationContent.
 */
using System.Collections.Generic;

namespace MivaVex.Point.Notifications.Core.Notification.Commands.SendNotification.MicrosoftTeams
{
    public class SendMicrosoftTeamsNotificationCommand : SendNotificationBaseCommand
    {
        public string ActivityType { get; }
        public int RecipientId { get; }
        public string Topic { get; }
        public string PreviewText { get; }
        public string EntityId { get; }
        public string EntityLabel { get; }
        public string SubEntityId { get; }
        public string SubEntityLabel { get; }
        public IReadOnlyDictionary<string, string> ParameterValues { get; }

        public SendMicrosoftTeamsNotificationCommand(int tenantId, int recipientId, string activityType, string topic, string previewText, string entityId, string entityLabel, string subEntityId, string subEntityLabel, IReadOnlyDictionary<string, string> parameterValues) : base(tenantId)
        {
            ActivityType = activityType;
            RecipientId = recipientId;
            Topic = topic;
            PreviewText = previewText;
            EntityId = entityId;
            EntityLabel = entityLabel;
            SubEntityId = subEntityId;
            SubEntityLabel = subEntityLabel;
            ParameterValues = parameterValues;
        }
    }
}
