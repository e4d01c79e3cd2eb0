/*
 * Handles a crawl's site, web and list objects, with one method for each level.
 */
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.SPO.Model;

namespace MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading
{
    public interface ISharePointCrawlProcessor
    {
        void ProcessSite(ClientSite site);
        void ProcessWeb(ClientWeb web);
        void ProcessList(ClientList list);
    }
}
