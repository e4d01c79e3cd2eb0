/*
 * Event data for one list: the list is fixed at construction, and three cancel flags, all false at
 * the start, let a handler stop the whole crawl, this list, or its site collection.
 */
using MivaVex.SecurityManager.SPO.Model;

namespace MivaVex.SecurityManager.Business.SharePoint.Crawling {
    public class ListCrawlingEventArgs : CrawlingEventArgs, IStopSiteCollectionCrawlingEventArgs {
        public ClientList List { get; private set; }
        public bool CancelThisListCrawl { get; set; }
        public bool CancelThisSiteCollectionCrawl { get; set; }

        public ListCrawlingEventArgs( ClientList list ) {
            List = list;
        }
    }
}
