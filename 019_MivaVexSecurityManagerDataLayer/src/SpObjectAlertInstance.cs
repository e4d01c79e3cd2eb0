/*
 * Join entity linking an alert instance to a SharePoint object in a site. Each plural-named
 * navigation holds a single entity.
 */
namespace MivaVex.SecurityManager.DataLayer
{
    public class SpObjectAlertInstance
    {
        public int AlertInstanceId { get; set; }
        public int SiteId { get; set; }
        public int SpObjectId { get; set; }
    
        public virtual AlertInstance AlertInstance { get; set; }
        public virtual ConnectedSiteCollection ConnectedSiteCollections { get; set; }
        public virtual SharePointSiteObject SharePointSiteObjects { get; set; }
    }
}
