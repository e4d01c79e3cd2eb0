/*
 * Exposes a single call that flushes the items an implementation has collected.
 */
namespace MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading.CrawlerInterfaces
{
    public interface ICommitableCache
    {
        void FlushCollectedItems();
    }
}
