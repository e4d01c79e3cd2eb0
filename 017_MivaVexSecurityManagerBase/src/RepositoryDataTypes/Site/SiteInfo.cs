/*
 * Site records at two levels. SiteInfoBase holds the identification and refresh-crawl status
 * shared by both, and derives LoadingState from SyncStatus. SiteInfo adds the full set of storage,
 * activity, lifecycle, hub and policy fields and implements IFilterableTargetSiteInfo, while
 * SiteInfoLite repeats only a subset of them. Each subclass declares its extra members on its own,
 * so a field added to one is not seen by the other.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Site
{
    /// <summary>
    /// Class with basic site info
    /// </summary>
    public class SiteInfoBase
    {
        //** Identification properties 
        public int DatabaseId { get; set; }
        public int TenantId { get; set; }
        public int? SharePointObjectID { get; set; }
        public string SiteName { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// Virtual, so a subclass may override how the site type is stored or reported.
        /// </summary>
        public virtual SiteTypeEnum SiteType { get; set; }
        /// <summary>
        /// Computed on every read, not stored. A null SyncStatus maps to 0; otherwise its value is
        /// cast, so SyncStatus 2 gives (LoadingStateEnum)2. The cast does not check that the number
        /// is a defined member. There is no setter, so change SyncStatus to change it.
        /// </summary>
        public LoadingStateEnum LoadingState => (LoadingStateEnum)(SyncStatus.HasValue ? SyncStatus.Value : 0);

        //** Refresh crawl process info
        public int? SyncStatus { get; set; }
        public DateTime? LastRefreshTime { get; set; }
        public int? LastCrawlStatus { get; set; }
        public string StatusReason { get; set; }
        public double? LastCrawlDuration { get; set; }
        public SiteStateEnum State { get; set; }
    }

    public class SiteInfo : SiteInfoBase, IFilterableTargetSiteInfo
    {
        public Guid Guid { get; set; }
        public string Template { get; set; }
        public double? StorageUsedMB { get; set; }
        public ExternalSharingCapabilityEnum? ExternalSharingCapability { get; set; }
        public string SiteOwnerName { get; set; }
        public DateTime? TimeCreated { get; set; }
        public DateTime? TimeDeleted { get; set; }
        public DateTime? SharePointLastActivity { get; set; }
        public DateTime? ExchangeLastActivity { get; set; }
        public DateTime? YammerLastActivity { get; set; }
        public DateTime? TeamsLastActivity { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public DateTime? LastSuccessfulSyncExecutedOn { get; set; }

        public int? GroupDatabaseId { get; set; }

        /// <summary>
        /// Lifecycle data comes as dates plus ID and display-name pairs for who kept, archived or
        /// deleted the site. SiteInfoLite keeps only the IDs and ArchivedOn.
        /// </summary>
        public DateTime? KeepUntilDate { get; set; }
        public int? KeptById { get; set; }
        public string KeptByDisplayName { get; set; }
        public DateTime? ArchivedOn { get; set; }
        public int? ArchivedById { get; set; }
        public string ArchivedByDisplayName { get; set; }
        public int? DeletedById { get; set; }
        public string DeletedByDisplayName { get; set; }
        public string LifecycleManagementActionComment { get; set; }
        public bool? IsHubSite { get; set; }
        public string HubTitle { get; set; }
        public double? StorageWarningThresholdMB { get; set; }
        public double? StorageMaxThresholdMB { get; set; }
        public string PolicyName { get; set; }
        public string Privacy { get; set; }
        /// <summary>
        /// Nullable, so null means no count was supplied, which is not the same as zero.
        /// </summary>
        public int? ExternalUsersCount { get; set; }
    }

    public class SiteInfoLite : SiteInfoBase
    {
        /// <summary>
        /// Same names and types as in SiteInfo but declared separately, so the two classes share
        /// them only by convention.
        /// </summary>
        public Guid Guid { get; set; }
        public DateTime? TimeCreated { get; set; }
        public DateTime? TimeDeleted { get; set; }
        public ExternalSharingCapabilityEnum? ExternalSharingCapability { get; set; }
        public int? GroupDatabaseId { get; set; }
        public int? KeptById { get; set; }
        public int? ArchivedById { get; set; }
        public int? DeletedById { get; set; }
        public DateTime? ArchivedOn { get; set; }
    }

}
