/*
 * Receives crawl callbacks for site collections, webs and lists and routes each object to the
 * manager that turns it into database entries. The constructor creates six CommitableCaches, each
 * bound to an insert method of the crawler repository helper, and wires the managers to them;
 * RoleDefinitionsManager also serves as the role-definition lookup for RoleAssignmentsManager.
 * Entries are written whenever a cache exceeds its limit and for all six at OnLoadSiteEnd.
 * OnLoadSite should run before a site's webs and lists so role definitions are cached when
 * assignments are resolved.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.SharePoint.CrawlerInterfaces;
using MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading.CrawlerInterfaces;
using MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading.Permissions;
using MivaVex.SecurityManager.SPO.Model;
using SPListTemplateType = MivaVex.SecurityManager.SPO.Enums.BaseTemplateTypeEnum;

namespace MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading
{
    public class SharePointLoader : ISiteLevelLoaderManager, ISharePointLoader
    {
        /// <summary>
        /// Holds every cache created in the constructor so OnLoadSiteEnd can flush them together,
        /// in insertion order.
        /// </summary>
        private readonly List<ICommitableCache> _caches = new List<ICommitableCache>();

        private readonly object _lockObj = new object();
        private readonly AccessRequestsManager _accessRequestsManager;
        private readonly SpObjectManager _spObjectManager;
        private readonly RoleAssignmentsManager _roleAssignmentsManager;
        private readonly RoleDefinitionsManager _roleDefinitionsManager;
        private readonly PrincipalsManager _principalsManager;
        private readonly PrivateChannelManager _privateChannelManager;

        public SharePointLoader(ICrawlerRepoHelper crawlerRepoHelper, ILogger logger, ITenantRepository tenantRepository, ISystemPrincipalsService systemPrincipalsService)
        {
            var roleAssignmentsCache = new CommitableCache<ISharePointSiteRoleAssignmentsCrawlerEntry>(crawlerRepoHelper.InsertRoleAssignments);
            var spObjectCache = new CommitableCache<ISharePointObjectCrawlerEntries>(crawlerRepoHelper.InsertSharePointObjects);
            var sharingLinksCache = new CommitableCache<ISharePointSharingLinksCrawlerEntries>(crawlerRepoHelper.InsertSharingLinks);
            var accessRequestCache = new CommitableCache<ISharePointObjectPendingAccessRequestCrawlerEntry>(crawlerRepoHelper.InsertAccessRequests);
            var siteRolesCache = new CommitableCache<ISharePointRoleCrawlerEntry>(crawlerRepoHelper.InsertSiteRoleDefinitions);
            var privateChannelCache = new CommitableCache<IPrivateChannelCrawlerEntry>(crawlerRepoHelper.InsertPrivateChannels);

            _principalsManager = new PrincipalsManager(crawlerRepoHelper, systemPrincipalsService);
            _spObjectManager = new SpObjectManager(spObjectCache, sharingLinksCache, _principalsManager, tenantRepository);
            _accessRequestsManager = new AccessRequestsManager(accessRequestCache);
            _roleDefinitionsManager = new RoleDefinitionsManager(siteRolesCache);
            // Passing the role definitions manager as IRoleDefinitionCache makes assignment
            // processing reuse and extend the same ID dictionary that OnLoadSite fills.
            _roleAssignmentsManager = new RoleAssignmentsManager(roleAssignmentsCache, _roleDefinitionsManager, systemPrincipalsService);
            // The metrics are registered as delegates, so the counts are read from SpObjectManager
            // at each logger flush, not now.
            _privateChannelManager = new PrivateChannelManager(privateChannelCache); logger.LogMetricValueOnFlush(GetNumberOfListItems, "ListItems");
            logger.LogMetricValueOnFlush(GetNumberOfSubsites, "Subsites");
            logger.LogMetricValueOnFlush(GetNumberOfObjectsWithUniquePermissions, "ObjectsWithUniquePermissions");

            _caches.Add(roleAssignmentsCache);
            _caches.Add(spObjectCache);
            _caches.Add(sharingLinksCache);
            _caches.Add(accessRequestCache);
            _caches.Add(siteRolesCache);
            _caches.Add(privateChannelCache);
        }

        protected int _maxTotalObjectsInMainCOntext;
        protected double _maxMemUsage;

        protected const string STR_memoryUsageFileName = "LoadMemUsage.txt";

        protected const bool WriteMemUsageEnabled = false;

        public virtual void BeforeCrawlingStarts()
        {
            WriteMemUsage("onCrawlStart", "");
        }

        public virtual void OnCrawlingEnded()
        {
        }

        /// <summary>
        /// ProcesWeb - Persists web information
        /// </summary>
        /// <param name="clientWeb"></param>
        public void OnLoadWeb(ClientWeb clientWeb)
        {
			// The web's object data is processed before its role assignments, which are only
			// produced when the web has unique permissions.
			_spObjectManager.ProcessWeb(clientWeb);
            _roleAssignmentsManager.ProcessRoleAssignments(clientWeb);
        }

        public void OnLoadWebEnd(ClientWeb clientWeb)
        {
            _spObjectManager.AddWebToDictionary(clientWeb);
        }

        public virtual void OnLoadSite(ClientSite clientSiteCollection)
        {
            // Site administrators are processed twice: once for the site collection and, after the
            // root web's principals, for the root web with an optional owner.
            _principalsManager.ProcessSiteAdministrators(clientSiteCollection);
			// Loading the root web's role definitions here lets later EnsureRoleDefinition calls
			// for this site hit the dictionary instead of scanning a web.
			_roleDefinitionsManager.ProcessRoleDefinitions(clientSiteCollection);
            _privateChannelManager.ProcessProcessPrivateChannelSite(clientSiteCollection);
            _principalsManager.ProcessPrincipalsOnWeb(clientSiteCollection.RootWeb);
            int? owner = null;
            // An owner ID is passed only when CurrentUserAddedAsOwner is set and CurrentUserId has
            // a value; otherwise null is passed.
            if (this.CurrentUserAddedAsOwner)
            {
                if (this.CurrentUserId != null)
                    owner = this.CurrentUserId;
            }
            _principalsManager.ProcessSiteAdministrators(clientSiteCollection.RootWeb, owner);
        }

        public void OnLoadSiteEnd(ClientSite clientSiteCollection)
        {
            // Webs are moved into the object cache first so that the flush below writes them along
            // with everything else gathered for the site.
            _spObjectManager.AddWebsToCommitableCache();
            foreach (var cache in _caches)
            {
                // Every cache commits here even when partly filled or empty, so nothing gathered
                // for this site waits for the next one.
                cache.FlushCollectedItems();
            }
        }

        /// <summary>
        /// ProcessList - Persists list and list item data with role assignments
        /// Don't use web context outside of this function
        /// </summary>
        /// <param name="clientList"></param>
        /// <param name="shouldProcessListItems"></param>
        public void OnLoadList(ClientList clientList, bool shouldProcessListItems)
        {
            // Access-request lists go only to the access requests manager and are not stored as
            // ordinary lists or checked for role assignments.
            if (clientList.BaseTemplate == (int) SPListTemplateType.AccessRequest)
            {
                _accessRequestsManager.OnLoadList(clientList);
                return;
            }

            if (isIgnoredList(clientList))
                return;

            _roleAssignmentsManager.ProcessRoleAssignments(clientList);
			_spObjectManager.ProcessList(clientList,_roleAssignmentsManager,shouldProcessListItems);
        }

        public void OnLoadListEnd(ClientList clientList)
        {
            _spObjectManager.AddListToCommitableCache(clientList);
        }

        #region Non Inheritable Functions

        public bool CurrentUserAddedAsOwner { get; set; }

        public int? CurrentUserId { get; set; }

        /// <summary>
        /// IS it the list we do not store
        /// </summary>
        /// <param name="clientList"></param>
        /// <returns></returns>
        private bool isIgnoredList(ClientList clientList)
        {
            // OneDrive get only component lists
            if (clientList.SiteCollection.IsOneDriveSiteCollection &&
                clientList.BaseTemplate != (int) SPListTemplateType.MySiteDocumentLibrary)
            {
                // On a OneDrive site collection every list except the MySite document library is
                // ignored.
                return true;
            }

            // Lists whose URL ends with one of these library names are skipped on every site; the
            // comparison is case-sensitive, so a differently cased URL is not matched.
            if (clientList.Url.EndsWith("/FormServerTemplates") ||
                clientList.Url.EndsWith("/Style Library") ||
                clientList.Url.EndsWith("/SiteAssets") ||
                clientList.Url.EndsWith("/PublishedFeed") ||
                clientList.Url.EndsWith("/SiteCollectionImages") ||
                clientList.Url.EndsWith("/PublishingImages"))
            {
                return true;
            }

            return false;
        }

        public void WriteMemUsage(string obj, string url)
        {
        }

        #endregion

        #region Loger Funcs

        private double GetNumberOfListItems()
        {
            return _spObjectManager.NumberOfListItems;
        }

        private double GetNumberOfSubsites()
        {
            return _spObjectManager.NumberOfSubsites;
        }

        private double GetNumberOfObjectsWithUniquePermissions()
        {
            return _spObjectManager.NumberOfObjectsWithUniquePermissions;
        }
        #endregion 

    }
}
