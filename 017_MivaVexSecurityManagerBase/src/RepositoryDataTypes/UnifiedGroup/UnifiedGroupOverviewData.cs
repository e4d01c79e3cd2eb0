using System;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup
{
    /// <summary>
    /// A row of the groups overview: the group, its connected site, who archived or deleted it,
    /// its member count and last activity per workload.
    /// </summary>
    public class UnifiedGroupOverviewData
    {
        public string DisplayName { get; set; }
        public string Url { get; set; }
        public int ConnectedSiteDatabaseId { get; set; }
        public SiteTypeEnum SiteType { get; set; }
        public SiteStateEnum State { get; set; }
        public bool IsYammerGroup { get; set; }
        public int MembersCount { get; set; }
        public DateTime? LastModified { get; set; }

        public int? ArchivedById { get; set; }
        public string ArchivedByDisplayName { get; set; }
        public int? DeletedById { get; set; }
        public string DeletedByDisplayName { get; set; }

        public DateTime? SharePointLastActivity { get; set; }
        public DateTime? ExchangeLastActivity { get; set; }
        public DateTime? TeamsLastActivity { get; set; }
        public DateTime? YammerLastActivity { get; set; }
    }
}
