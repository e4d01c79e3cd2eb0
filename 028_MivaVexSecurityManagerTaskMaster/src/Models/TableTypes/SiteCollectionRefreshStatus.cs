/*
 * Int-keyed refresh record for one site. It carries the tenant id and Guid, the site URL, username
 * and type, and the crawl depth. It also keeps crawl history: the last full sync, the last crawl
 * duration, the last detected change, and whether a full sync is always required.
 */
namespace MivaVex.SecurityManager.TaskMaster.Models.TableTypes
{
    using MivaVex.SecurityManager.Base.Enums;
    using System;

    public class SiteCollectionRefreshStatus : RefreshStatusBase<int>
    {
        public int TenantId { get; set; }

        public Guid TenantGuid { get; set; }

        public string SiteUrl { get; set; }

        public string Username { get; set; }

        public SiteTypeEnum SiteType { get; set; }

        public int? SharePointObjectId { get; set; }

        public DateTime? LastFullSyncExecutedOn { get; set; }

        public double? LastCrawlDurationSeconds { get; set; }

        public DateTime? LastDetectedChange { get; set; }

        public bool AlwaysPerformFullSync { get; set; }

        public CrawlerDepthEnum CrawlDepth { get; set; }
    }
}
