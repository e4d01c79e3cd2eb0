using System;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup
{
    /// <summary>
    /// A Microsoft 365 group (or team) as stored: its connected site, the principals standing for
    /// its members and its owners, and the last activity per workload.
    /// </summary>
    public class UnifiedGroupData
    {
        public int ID { get; set; }
        public int TenantID { get; set; }
        public Guid GroupObjectID { get; set; }
        public string AuditTeamGuid { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Email { get; set; }
        public string Visibility { get; set; }
        public SiteTypeEnum SiteType { get; set; }
        public SiteStateEnum State { get; set; }

        public int? ConnectedSiteCollectionID { get; set; }
        public string ConnectedSiteCollectionUrl { get; set; }
        public Guid? SiteGuid { get; set; }

        public int? MembersPrincipalID { get; set; }
        public int? OwnersPrincipalID { get; set; }

        public DateTime? LastRefresh { get; set; }
        /// <summary>
        /// A LoadingStateEnum value; null when the group was never synced.
        /// </summary>
        public int? SyncStatus { get; set; }

        public DateTime? SharePointLastActivity { get; set; }
        public DateTime? ExchangeLastActivity { get; set; }
        public DateTime? TeamsLastActivity { get; set; }
        public DateTime? YammerLastActivity { get; set; }
    }
}
