/*
 * Fluent builder for Teams notification content. Create fixes the tenant, recipient and activity
 * type, the With methods set the optional parts, and Build assembles a MicrosoftTeamsNotification
 * from them. Each With method overwrites its earlier value and returns the same builder, so calls
 * can be chained in any order.
 */
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.Point.Notifications.Core.Notification.NotificationContent.MicrosoftTeams
{
    internal class MicrosoftTeamsNotificationBuilder
    {
        private readonly int _tenantId;
        private readonly int _recipientId;
        private readonly string _activityType;
        private string _previewText;
        private KeyValuePair<string, string>[] _parameters;
        private MicrosoftTeamsNotificationTopic _topic;
        private DeepLinkParams _deepLinkParams;

        private MicrosoftTeamsNotificationBuilder(int tenantId, int recipientId, string activityType)
        {
            _tenantId = tenantId;
            _recipientId = recipientId;
            _activityType = activityType;
        }

        public static MicrosoftTeamsNotificationBuilder Create(int tenantId, int recipientId, string activityType)
        {
            return new MicrosoftTeamsNotificationBuilder(tenantId, recipientId, activityType);
        }

        public MicrosoftTeamsNotificationBuilder WithTopic(string value)
        {
            _topic = new MicrosoftTeamsNotificationTopic(value);
            return this;
        }
        public MicrosoftTeamsNotificationBuilder WithPreview(string value)
        {
            _previewText = value;
            return this;
        }

        /// <summary>
        /// The array is kept as passed; a later call replaces the whole set rather than adding to
        /// it.
        /// </summary>
        public MicrosoftTeamsNotificationBuilder WithParameters(params KeyValuePair<string, string>[] parameters)
        {
            _parameters = parameters;
            return this;
        }

        public MicrosoftTeamsNotificationBuilder WithLinkedEntity(string entityId, string label = "", string subEntityId = "", string subEntityLabel = "")
        {
            _deepLinkParams = new DeepLinkParams(entityId, label, subEntityId, subEntityLabel);
            return this;
        }

        /// <summary>
        /// WithParameters must have been called, because a null array makes ToDictionary throw;
        /// duplicate keys throw as well. Without WithTopic the topic is null. Without
        /// WithLinkedEntity the content substitutes an empty link.
        /// </summary>
        public MicrosoftTeamsNotification Build()
        {
            return new MicrosoftTeamsNotification(
                _tenantId,
                _recipientId,
                _activityType,
                _topic,
                _previewText,
                _deepLinkParams,
                _parameters.ToDictionary(x => x.Key, x => x.Value));
        }
    }
}
