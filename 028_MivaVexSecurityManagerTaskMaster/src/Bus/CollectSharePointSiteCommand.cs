/*
 * Carries what one SharePoint site crawl is given: tenant id and Guid, site id, URL, account
 * username, site type, sync history, full-sync flag and crawl depth. The constructor copies each
 * argument to a property, including the inherited IsManualTriggered and LastRefresh. Identity
 * fields such as SiteId, SiteUrl and Username are fixed once built, while TenantId, the
 * sync-history values, AlwaysPerformFullSync, CrawlDepth and SharePointObjectId keep public
 * setters and can be changed afterwards.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using System;

namespace MivaVex.SecurityManager.TaskMaster.Bus
{
    public class CollectSharePointSiteCommand : ServiceBusCommand
    {
        public int TenantId { get; set; }

        public Guid TenantGuid { get; }

        public int SiteId { get; }

        public string SiteUrl { get; }

        public string Username { get; }

        public SiteTypeEnum SiteType { get; }

        public int? SharePointObjectId { get; set; }

        public DateTime? LastFullSyncExecutedOn { get; set; }

        public double? LastCrawlDurationSeconds { get; set; }

        public DateTime? LastDetectedChange { get; set; }

        public bool AlwaysPerformFullSync { get; set; }

        public CrawlerDepthEnum CrawlDepth { get; set; }
		/// <summary>
		/// sharePointObjectId defaults to null and crawlDepth to CrawlerDepthEnum.Unlimited, so
		/// callers that omit them get those values; siteSiteType is stored as SiteType.
		/// </summary>
		public CollectSharePointSiteCommand(
			int tenantId,
			Guid tenantGuid,
			bool isManualTriggered,
			int siteId,
			string siteUrl,
			string username,
			SiteTypeEnum siteSiteType,
			bool alwaysPerformFullSync,
			DateTime? lastRefresh,
			DateTime? lastFullSyncExecutedOn,
			double? lastCrawlDurationSeconds,
			DateTime? lastDetectedChange,
			int? sharePointObjectId = null,
			CrawlerDepthEnum crawlDepth = CrawlerDepthEnum.Unlimited)
		{

			TenantId = tenantId;
			TenantGuid = tenantGuid;
			// Unlike the priority commands shown here, this command sets the inherited
			// IsManualTriggered in its constructor.
			IsManualTriggered = isManualTriggered;
			SiteId = siteId;
			SiteUrl = siteUrl;
			Username = username;
			SiteType = siteSiteType;
			SharePointObjectId = sharePointObjectId;
			LastRefresh = lastRefresh;
			LastFullSyncExecutedOn = lastFullSyncExecutedOn;
			LastCrawlDurationSeconds = lastCrawlDurationSeconds;
			LastDetectedChange = lastDetectedChange;
			AlwaysPerformFullSync = alwaysPerformFullSync;
			CrawlDepth = crawlDepth;
		}

		public override string Name
        {
            get
            {
                return nameof(CollectSharePointSiteCommand);
            }
        }
    }
}
