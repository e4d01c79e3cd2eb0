/*
 * Chooses how list items are crawled; Normal has value 0 and is the default.
 */
namespace MivaVex.SecurityManager.Business.SharePoint.Crawling
{
    public enum ListItemCrawlMethodEnum
    {
        Normal,
        SiteDataQuery
    }
}
