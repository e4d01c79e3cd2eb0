/*
 * Event data for one list item, fixed at construction, with the inherited whole-crawl cancel flag
 * and a site-collection cancel flag; unlike list event data, it has no flag for skipping just this
 * item.
 */
using MivaVex.SecurityManager.SPO.Model;

namespace MivaVex.SecurityManager.Business.SharePoint.Crawling {
    public class ListItemCrawlingEventArgs : CrawlingEventArgs, IStopSiteCollectionCrawlingEventArgs {
        public ClientListItem ListItem { get; private set; }
        public bool CancelThisSiteCollectionCrawl { get; set; }

        public ListItemCrawlingEventArgs( ClientListItem listItem ) {
            ListItem = listItem;
        }
    }
}
