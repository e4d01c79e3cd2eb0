/*
 * Lets a handler cancel either the current site collection's crawl or all crawling by setting the
 * matching flag.
 */
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Model;

namespace MivaVex.SecurityManager.Business.SharePoint.Crawling
{
    public interface IStopSiteCollectionCrawlingEventArgs
    {
        bool CancelThisSiteCollectionCrawl { get; set; }
        bool CancelCrawling { get; set; }
    }
}
