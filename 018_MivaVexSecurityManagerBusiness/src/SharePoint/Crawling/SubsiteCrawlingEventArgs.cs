using MivaVex.SecurityManager.SPO.Model;
using MivaVex.SecurityManager.SPO.Utilities.Contracts;

namespace MivaVex.SecurityManager.Business.SharePoint.Crawling
{
    /// <summary>
    /// Subsite crawling event args
    /// </summary>
    public class SubsiteCrawlingEventArgs: CrawlingEventArgs, IStopSiteCollectionCrawlingEventArgs
    {
        /// <summary>
        /// Subsite that is currently being crawled
        /// </summary>
        public ClientWeb Subsite { get; private set; }
        /// <summary>
        /// Specifies if the current subsite crawling should be cancelled (skipped).
        /// </summary>
        public bool CancelThisSubsiteCrawl { get; set; }

        /// <summary>
        /// Specifies if the current site collection crawling should be cancelled (skipped).
        /// </summary>
        public bool CancelThisSiteCollectionCrawl { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public SubsiteCrawlingEventArgs(ClientWeb subsite)
        {
            // Both cancel flags start false. A handler sets CancelThisSubsiteCrawl to skip only
            // this subsite, or CancelThisSiteCollectionCrawl, shared through
            // IStopSiteCollectionCrawlingEventArgs, to skip the whole collection.
            Subsite = subsite;
        }
    }
}
