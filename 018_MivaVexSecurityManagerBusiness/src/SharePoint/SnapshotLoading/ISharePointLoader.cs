/*
 * Receives crawl events through paired hooks: one before crawling starts and one when it ends,
 * plus a start and an end hook for each site, web and list. OnLoadList also says whether the
 * list's items should be processed, and two settable properties hold state about the current user.
 */
using MivaVex.SecurityManager.SPO.Model;

namespace MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading
{

    public interface ISharePointLoader
    {
        void BeforeCrawlingStarts();
        void OnCrawlingEnded();

        void OnLoadWeb(ClientWeb clientWeb);
        void OnLoadWebEnd(ClientWeb clientWeb);
        void OnLoadSiteEnd(ClientSite spDocKitSiteCollection);
        void OnLoadSite(ClientSite spDocKitSiteCollection);
        void OnLoadList(ClientList clientList, bool shouldProcessListItems);
        void OnLoadListEnd(ClientList clientList);

        bool CurrentUserAddedAsOwner { get; set; }

        int? CurrentUserId { get; set; }
    }

    public interface ISiteLevelLoaderManager
    {
        void WriteMemUsage(string obj, string url);
    }
}
