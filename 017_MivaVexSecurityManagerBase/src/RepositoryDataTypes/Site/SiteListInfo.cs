/*
 * Plain data holder for one site's identity and sync state; it validates nothing, so rules on
 * these values lie with the code that fills it.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Site
{
    /// <summary>
    /// One site row of a list with its refresh and crawl state.
    /// </summary>
    public class SiteListInfo
    {
        public int Id { get; set; }
        public SiteTypeEnum Type { get; set; }
        public string Title { get; set; }
        public string SiteUrl { get; set; }
        public Guid Guid { get; set; }
        public int SharePointObjectId { get; set; }
        public LoadingStateEnum LoadingState { get; set; }
        public SiteStateEnum State { get; set; }
        public string StatusReason { get; set; }
        /// <summary>
        /// Each of these times may be null, whereas LastCrawlStatus below is not nullable and reads
        /// as the enum's zero value when never set.
        /// </summary>
        public DateTime? LastRefreshTime { get; set; }
        public DateTime? LastCrawlDatetime { get; set; }
        public DateTime? LastSuccessfulSyncExecutedOn { get; set; }
        public LastCrawlStatusEnum LastCrawlStatus { get; set; }
        public double? LastCrawlDuration { get; set; }
    }
}
