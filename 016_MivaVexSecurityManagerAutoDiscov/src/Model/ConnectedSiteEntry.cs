/*
 * Holds a site's owner name, owner login name, title and optional parent site collection ID.
 */
namespace MivaVex.SecurityManager.AutoDiscoverWorker.Model
{
    public class ConnectedSiteEntry
    {
        public int? ConnectedSiteCollectionId { get; set; }
        public string OwnerName { get; set; }
        public string OwnerLoginName { get; set; }
        public string Title { get; set; }
    }
}
