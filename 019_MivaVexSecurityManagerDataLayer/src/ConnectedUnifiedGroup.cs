/*
 * Describes a unified group connected for a tenant, carrying its directory object Guid, title,
 * description, mail and visibility strings, its proxy addresses in one string and its creation
 * time. It links to an optional site collection, unused-content dates, Teams channels and
 * settings.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.DataLayer
{
    public class ConnectedUnifiedGroup
    {
        /// <summary>
        /// The channel set starts empty, so channels can be attached to a new group at once.
        /// </summary>
        public ConnectedUnifiedGroup()
        {
            MicrosoftTeamsChannels = new HashSet<MicrosoftTeamsChannel>();
        }

        public int ID { get; set; }
        public int TenantID { get; set; }
        public Guid GroupObjectID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Nullable, so a group need not be linked to a site collection.
        /// </summary>
        public int? ConnectedSiteCollectionID { get; set; }
        public string AuditTeamGuid { get; set; }
        public string Email { get; set; }
        public string Visibility { get; set; }
        public string ProxyAddresses { get; set; }
        public DateTime? CreatedOn { get; set; }
        public virtual ConnectedSiteCollection ConnectedSiteCollection { get; set; }
        public virtual GroupUnusedContent GroupUnusedContent { get; set; }
        public virtual ICollection<MicrosoftTeamsChannel> MicrosoftTeamsChannels { get; set; }
        public virtual MicrosoftTeamsSetting MicrosoftTeamsSetting { get; set; }
        public virtual Tenant Tenant { get; set; }
    }
}
