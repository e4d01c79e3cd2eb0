/*
 * Value object for the entity, and optional sub-entity, that a notification links to, each with a
 * label. Sub-entity values default to empty strings.
 */
using System.Collections.Generic;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Notifications.Core.Notification.NotificationContent.MicrosoftTeams
{
    internal class DeepLinkParams : ValueObject
    {
        public string EntityId { get; }
        public string EntityLabel { get; }
        public string SubEntityId { get; }
        public string SubEntityLabel { get; }

        public DeepLinkParams(string entityId, string entityLabel, string subEntityId = "", string subEntityLabel = "")
        {
            EntityId = entityId;
            EntityLabel = entityLabel;
            SubEntityId = subEntityId;
            SubEntityLabel = subEntityLabel;
        }

        /// <summary>
        /// Only EntityId and EntityLabel are compared, so links that differ only in sub-entity id
        /// or label are equal.
        /// </summary>
        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return EntityId;
            yield return EntityLabel;
        }
    }
}
