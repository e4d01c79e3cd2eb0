/*
 * Read-only view of the site facts a crawl gathers, implemented by the handler's
 * SiteAndRootWebIdHelper; only State and GroupId can also be set through it.
 */
using MivaVex.SecurityManager.SPO.Model;
using System;

namespace MivaVex.SecurityManager.SharePointWorker.Model
{
    public interface ISharePointSiteInfo
    {
        Guid SiteID { get; }
        Guid RootWebId { get; }
        long? StorageUsed { get; }

        string Owner { get; }
        Guid? OwnerID { get; }
        string OwnerLoginName { get; }
        int? State { get; set; }
        Guid? GroupId { get; set; }

        Guid? HubSiteId { get; }
        bool IsHubSite { get;}
        string HubTitle { get; }
        ClientGroup AssociatedClientOwnerGroup { get; }
    }
}
