/*
 * Collects identifying and ownership details of one site collection while it is crawled, and
 * exposes them through ISharePointSiteInfo. Once the handler registers it with the load worker,
 * its site, web and list callbacks each fill properties from the object they receive. The handler
 * then passes the filled instance to the database sync and reads SiteName for its idle reply.
 */
using MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading;
using MivaVex.SecurityManager.SharePointWorker.Model;
using MivaVex.SecurityManager.SPO.Model;
using System;
using MivaVex.SecurityManager.SPO;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.SharePointWorker.Bus
{
    public partial class CollectSharePointSiteCommandHandler
    {

        /// <summary>
        /// This class fetches the Guid id of the site + the Id of the root web 
        /// </summary>
        private class SiteAndRootWebIdHelper : ISharePointCrawlProcessor, ISharePointSiteInfo
        {
            public Guid SiteID { get; private set; }
            public Guid RootWebId { get; private set; }
            public string SiteName { get; private set; }

            public long? StorageUsed { get; private set; }

            public string Owner { get; private set; }

            public string OwnerLoginName { get; private set; }
            public Guid? OwnerID { get; private set; }

            public int? State { get; set; }
            public Guid? GroupId { get; set; }

            public Guid? HubSiteId { get; set; }
            public bool IsHubSite { get; set; }
            public string HubTitle { get; set; }

            public ClientGroup AssociatedClientOwnerGroup { get; set; }

            public void ProcessSite(ClientSite site)
            {
                SiteID = site.ID;
                StorageUsed = site.StorageUsedBytes;
                Owner = site.PrimaryAdministrator.Name;
                // OwnerID is set only for a user principal with an AAD object id; a group or other
                // principal leaves it null.
                if (site.PrimaryAdministrator.Type == PrincipalTypeEnum.User && site.PrimaryAdministrator.AADObjectID != null)
                {
                    OwnerID = site.PrimaryAdministrator.AADObjectID.Value;
                }
                OwnerLoginName = PrincipalNameResolver.GetFullUserName(site.PrimaryAdministrator);

                // State is recorded only when the lifecycle property parses to ArchivedReadOnly.
                // An empty, unparsable or different value leaves State and GroupId null.
                // Enum.TryParse also accepts numeric strings.
                var stateProperty = site.GetPropertyBagValue(PointPropertyBag.Lifecycle_Management_Last_Action_Property_Key);
                InactiveContentActionsEnum parsedState;
                if (!string.IsNullOrEmpty(stateProperty) &&
                   Enum.TryParse<InactiveContentActionsEnum>(stateProperty, out parsedState) && 
                   parsedState == InactiveContentActionsEnum.ArchivedReadOnly) {
                    State = (int)parsedState;
                    // GroupId is captured only for archived read-only sites that are group
                    // connected.
                    if (site.IsGroupConnected)
                    {
                        GroupId = site.GroupId;
                    }
                }

                IsHubSite = site.IsHubSite;
                // An empty Guid counts as no hub, so HubSiteId and HubTitle stay null.
                if (site.HubSiteId!=null && 
                    site.HubSiteId.HasValue && 
                    site.HubSiteId.Value!= System.Guid.Empty
                    ) {
                    HubSiteId = site.HubSiteId;
                    try{
                        HubTitle = site.GetHubSitePropertiesById(site.HubSiteId.Value).Title;
                    }catch(Microsoft.SharePoint.Client.ServerException ex){
                        LogManager.WriteException(ex, "", true);
                        HubTitle = "N/A";
                    }
                    
                }
            }

            public void ProcessWeb(ClientWeb web)
            {
                // Only the root web supplies the root web id, site name and owners group; subwebs
                // are ignored.
                if (!web.IsRootWeb) return;
                RootWebId = web.ID;
                SiteName = web.Title;
                AssociatedClientOwnerGroup = web.SiteOwnersGroup;
            }

            public void ProcessList(ClientList list)
            {
                // For a OneDrive site collection, a list with base template 700 supplies
                // RootWebId, overwriting any value ProcessWeb set if it runs later.
                if (list.SiteCollection.IsOneDriveSiteCollection && list.BaseTemplate == 700)
                {
                    RootWebId = list.ID;
                }
            }
        }
    }
}
