/*
 * Defines the two messages of a site collection run: the request carrying a site's identity and
 * its last sync timings, and the reply reporting loading state back to the application queue.
 * ShouldFullCrawl decides from the request's own fields whether the receiver does a full crawl or
 * only a lighter refresh. It checks the always-full flag first, then the manual trigger, then
 * whether a change was detected after the estimated start of the last full sync.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.SecurityManager.SharePointWorker.Bus
{
    public class CollectSharePointSiteReturnCommand : ServiceBusCommand
    {
        /// <summary>
        /// The in-progress and failure replies in the handler leave the optional site name null,
        /// and the in-progress reply also has no status reason.
        /// </summary>
        public CollectSharePointSiteReturnCommand(
            int siteId, 
            int loadingState, 
            bool isManualTriggered, 
            DateTime? lastRefreshTime, 
            double? lastCrawlDuration, 
            string statusReason,
            int? sharePointObjectId = null,
            string siteName = null)
        {
            SiteId = siteId;
            LoadingState = loadingState;
            LastRefreshTime = lastRefreshTime;
            StatusReason = statusReason;
            SharePointObjectId = sharePointObjectId;
            // IsManualTriggered is not declared in this class, so it comes from the base command.
            IsManualTriggered = isManualTriggered;
            LastCrawlDuration = lastCrawlDuration;
            SiteName = siteName;
        }

        public int SiteId { get; set; }
        public int LoadingState { get; set; }
        public DateTime? LastRefreshTime { get; set; }
        public string StatusReason { get; set; }
        public int? SharePointObjectId { get; set; }
        public double? LastCrawlDuration { get; set; }
        public string SiteName { get; set; }
        public override string Name => nameof(CollectSharePointSiteReturnCommand);
    }

    public class CollectSharePointSiteCommand : ServiceBusCommand
    {
        public int TenantId { get; set; }
        public Guid TenantGuid { get; }
        public int SiteId { get; }
        public string SiteUrl { get; }
        public string Username { get; }
        public int? SharePointObjectId { get; set; }
        public DateTime? LastFullSyncExecutedOn { get; set; }
        public double? LastCrawlDurationSeconds { get; set; }
        public DateTime? LastDetectedChange { get; set; }
        public bool AlwaysPerformFullSync { get; set; }

        public SiteTypeEnum SiteType { get; set; }

        public CrawlerDepthEnum CrawlDepth  { get; set; }

        public override string Name => nameof(CollectSharePointSiteCommand);

        /// <summary>
        /// TenantId is the numeric id used for logging and database calls, while TenantGuid is what
        /// ClientSiteData exposes as the tenant id.
        /// </summary>
        public CollectSharePointSiteCommand(int tenantId, Guid tenantGuid, bool isManualTriggered, int siteId, string siteUrl, string username, 
            SiteTypeEnum siteType, bool alwaysPerformFullSync,
            DateTime? lastRefresh, 
            DateTime? lastFullSyncExecutedOn, double? lastCrawlDurationSeconds, 
            DateTime? lastDetectedChange, int? sharePointObjectId = null)
        {
            TenantId = tenantId;
            TenantGuid = tenantGuid;
            IsManualTriggered = isManualTriggered;
            SiteId = siteId;
            SiteUrl = siteUrl;
            Username = username;
            SiteType = siteType;            
            SharePointObjectId = sharePointObjectId;
            LastRefresh = lastRefresh;
            LastFullSyncExecutedOn = lastFullSyncExecutedOn;
            LastCrawlDurationSeconds = lastCrawlDurationSeconds;
            LastDetectedChange = lastDetectedChange;
            AlwaysPerformFullSync = alwaysPerformFullSync;
        }

        /// <summary>
        /// A full crawl is chosen if any of these hold: the site always needs one, the run was
        /// started manually, or IsTimeToSync reports it is due.
        /// </summary>
        public bool ShouldFullCrawl()
        {
            if (AlwaysPerformFullSync) return true;
            return IsManualTriggered || IsTimeToSync();
        }

        /// <summary>
        /// Returns true when no previous full sync time or no duration is recorded, and false when
        /// no change was ever detected. Otherwise it compares the change time with the estimated
        /// start of the last full sync.
        /// </summary>
        private bool IsTimeToSync()
        {            
            if (!IsDefined(LastFullSyncExecutedOn)) return true;
            if (!IsDefined(LastCrawlDurationSeconds)) return true;
            if (!IsDefined(LastDetectedChange)) return false;

            // Subtracts the crawl duration to estimate when that sync began. Example: executed on
            // at 10:00 with 600 seconds gives 09:50, so a change at 09:55 returns true and one at
            // 09:45 returns false.
            var extraTimeCompletion = LastFullSyncExecutedOn.Value.AddSeconds(
                -1 * LastCrawlDurationSeconds.Value);

            return LastDetectedChange > extraTimeCompletion;
        }

        private bool IsDefined(object o)
        {
            return o != null;
        }
    }
}
