/*
 * Holds one site's details for the ISiteDetails contract and derives two flags from the stored
 * text.
 */
using System;
using MivaVex.SecurityManager.SPO.Graph;

namespace MivaVex.SecurityManager.SPO.Model
{
    public class SiteDetailsEntry : ISiteDetails
    {
        public string Title { get; set; }

        public double? StorageUsed { get; set; }

        public string SiteOwnerName { get; set; }

        public string SiteUrl { get; set; }

        public DateTime? TimeCreated { get; set; }

        public DateTime? TimeDeleted { get; set; }

        public DateTime? LastActivityOn { get; set; }

        public string TemplateName { get; set; }

        public bool IsGroupConnected { get; set; }

        public Guid GroupId { get; set; }

        public Guid SiteId { get; set; }

        public string ExternalSharing { get; set; }

        /// <summary>
        /// Gives 1 only for the exact, case-sensitive text "On" and 0 otherwise; a null
        /// ExternalSharing makes this getter throw.
        /// </summary>
        public int ExternalSharingEnabled => ExternalSharing.Equals("On") ? 1 : 0;

        /// <summary>
        /// True when TemplateName is teamchannel#0 in any letter case; null or empty gives false.
        /// </summary>
        public bool IsPrivateChannelSite => !string.IsNullOrEmpty(TemplateName) && TemplateName.Equals("teamchannel#0", System.StringComparison.OrdinalIgnoreCase);
    }
}
