using MivaVex.SecurityManager.SPO.Model;
using MivaVex.SecurityManager.SPO.Utilities.Contracts;

namespace MivaVex.SecurityManager.Business.SharePoint.Crawling
{
    /// <summary>
    /// Event arguments
    /// </summary>
    public class SiteCollectionCrawlingEventArgs : CrawlingEventArgs, IStopSiteCollectionCrawlingEventArgs
    {
        /// <summary>
        /// Site collection
        /// </summary>
        public ClientSite SiteCollection { get; private set; }

        /// <summary>
        /// Percentage of processed subsites within the current site collection
        /// </summary>
        public int ProcessedSubsitesPercentage { get; set; }

        /// <summary>
        /// Cancels this site collection crawling.
        /// </summary>
        public bool CancelThisSiteCollectionCrawl { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public SiteCollectionCrawlingEventArgs(ClientSite siteCollection)
        {
            // Percentage stays 0 with this constructor. CancelThisSiteCollectionCrawl starts
            // false, so the crawl goes on unless a handler sets it.
            SiteCollection = siteCollection;
        }

        /// <summary>
        /// Constructor with percentage initialization
        /// </summary>
        public SiteCollectionCrawlingEventArgs(ClientSite siteCollection, int processedSubsitesPercentage)
        {
            // The percentage is stored as given; nothing here limits it to 0..100.
            SiteCollection = siteCollection;
            ProcessedSubsitesPercentage = processedSubsitesPercentage;
        }
    }
}
