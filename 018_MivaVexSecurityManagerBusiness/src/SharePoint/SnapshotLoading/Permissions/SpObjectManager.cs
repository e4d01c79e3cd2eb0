/*
 * Builds snapshot entries for SharePoint webs, lists and list items, recording each object's
 * parent and the first ancestor that holds unique permissions, along with the sharing links found
 * on items. ProcessWeb must run before ProcessList for that web's lists and before any child web,
 * because both look up their parent web in the site-level cache. _currentWebSecurable and
 * _listSecurableObject carry the latest web and list records between calls. Items go to the object
 * commit cache as soon as they are built. Lists and webs are added afterwards through
 * AddListToCommitableCache, AddWebToDictionary and AddWebsToCommitableCache, so that their
 * LastUpdated can first take in the dates of their items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.Entities.SPO;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.SharePoint.CrawlerInterfaces;
using MivaVex.SecurityManager.SPO.Model;

namespace MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading.Permissions
{
    internal class SpObjectManager
    {
        private readonly CommitableCache<ISharePointObjectCrawlerEntries> _sharePointObjectsCollectionToCommit;
        private readonly CommitableCache<ISharePointSharingLinksCrawlerEntries> _sharePointSharingLinks;
        private readonly PrincipalsManager _principalsManager;
        private readonly ITenantRepository _tenantRepository;
        /// <summary>
        /// Lookup of webs and lists by GUID and type, used to find the parent and the inherited
        /// first unique ancestor.
        /// </summary>
        private readonly SPObjectsCache _objectsSiteLevelCache = new SPObjectsCache();
        /// <summary>
        /// Webs registered by AddWebToDictionary, keyed by GUID and walked upward to roll
        /// LastUpdated into their ancestors.
        /// </summary>
        private readonly Dictionary<Guid, SharePointSecurableData> _webs = new Dictionary<Guid, SharePointSecurableData>();
        /// <summary>
        /// The web record last built by ProcessWeb, or by ProcessList for a OneDrive documents
        /// list; ProcessList raises its LastUpdated.
        /// </summary>
        private SharePointSecurableData _currentWebSecurable;
        /// <summary>
        /// Reset to null on every ProcessList call and set only for lists outside the OneDrive
        /// path.
        /// </summary>
        private SharePointSecurableData _listSecurableObject;
        /// <summary>
        /// Set by ProcessList and read by AddListToCommitableCache, so that call must follow the
        /// matching ProcessList.
        /// </summary>
        private bool _isOneDriveDocumentsList;

        public SpObjectManager(CommitableCache<ISharePointObjectCrawlerEntries> spoCache,
            CommitableCache<ISharePointSharingLinksCrawlerEntries> sharingLinksCache,
            PrincipalsManager principalsManager, ITenantRepository tenantRepository)
        {
            _sharePointObjectsCollectionToCommit = spoCache;
            _sharePointSharingLinks = sharingLinksCache;
            _principalsManager = principalsManager;
            _tenantRepository = tenantRepository;
        }
        
        public void ProcessWeb(ClientWeb web)
        {
            // Every web is counted, including OneDrive webs, which are otherwise skipped here;
            // their web record is built in ProcessList's OneDrive branch.
            NumberOfSubsites++;
            if (web.SiteCollection.IsOneDriveSiteCollection)
                return;

            var newObject = new SPObjectsCacheEntry(web.ID, (int)SharePointObjectTypeEnum.Web);
            // A web with unique permissions is its own first unique ancestor; otherwise it
            // inherits the parent's value, so the parent web must already be cached.
            if (web.HasUniqueRoleAssignments)
            {
                NumberOfObjectsWithUniquePermissions++;
                newObject.FirstUniqueAncestorSPGuid = newObject.SPGuid;
            }
            else
            {
                var parent = _objectsSiteLevelCache.FindObject(web.ParentWebId.Value,
                    SharePointObjectTypeEnum.Web);
                newObject.FirstUniqueAncestorSPGuid = parent.FirstUniqueAncestorSPGuid;
            }

            // A root web points to itself as parent, and this self-reference is what ends
            // updateParentWebsLastUpdatedValueRecursively.
            if (web.IsRootWeb)
            {
                newObject.ParentSPGuid = newObject.SPGuid;
            }
            else
            {
                var parent = _objectsSiteLevelCache.FindObject(web.ParentWebId.Value,
                    SharePointObjectTypeEnum.Web);
                newObject.ParentSPGuid = parent.SPGuid;
            }
            _objectsSiteLevelCache.AddObjectToCache(newObject);
            // LastUpdated is left null here and is raised later from list and item dates. Example:
            // a unique web W gets W as first ancestor, so HasUniqueRoleAssignments is true.
            _currentWebSecurable = new SharePointSecurableData
            {
                Name = web.Title,
                SPObjectTypeID = (int) SharePointObjectTypeEnum.Web,
                SPGuid = newObject.SPGuid,
                ParentSPGuid = newObject.ParentSPGuid,
                FirstUniqueAncestorGuid = newObject.FirstUniqueAncestorSPGuid,
                IsRootWeb = web.IsRootWeb,
                HasUniqueRoleAssignments = newObject.FirstUniqueAncestorSPGuid == newObject.SPGuid,
                Url = web.AbsoluteUrl,
                CreatedOn = web.CreatedOn
            };
           
        }

        public void ProcessList(ClientList list, RoleAssignmentsManager roleAssignmentsManager, bool shouldProcessListItems)
        {
            if (list.HasUniqueRoleAssignments)
                ++NumberOfObjectsWithUniquePermissions;
            
            // Only a list with BaseTemplate 700 in a OneDrive site collection takes the OneDrive
            // path; every other list is linked under its cached parent web.
            _isOneDriveDocumentsList = list.SiteCollection.IsOneDriveSiteCollection && list.BaseTemplate == 700;
            _listSecurableObject = null;
            SPObjectsCacheEntry rootObject;
            if (!_isOneDriveDocumentsList)
            {
                var parent = _objectsSiteLevelCache.FindObject(list.ParentWeb.ID, SharePointObjectTypeEnum.Web);
                var newObject = new SPObjectsCacheEntry(list.ID, (int) SharePointObjectTypeEnum.Web) {ParentSPGuid = parent.SPGuid};

                // A unique list roots its own permission chain; otherwise it inherits the parent
                // web's first unique ancestor.
                newObject.FirstUniqueAncestorSPGuid = list.HasUniqueRoleAssignments
                    ? newObject.SPGuid
                    : parent.FirstUniqueAncestorSPGuid;
                _objectsSiteLevelCache.AddObjectToCache(newObject);

                _listSecurableObject = new SharePointSecurableData
                {
                    Name = list.Title,
                    SPObjectTypeID = (int) SharePointObjectTypeEnum.List,
                    SPGuid = newObject.SPGuid,
                    ParentSPGuid = newObject.ParentSPGuid,
                    FirstUniqueAncestorGuid = newObject.FirstUniqueAncestorSPGuid,
                    IsRootWeb = false,
                    HasUniqueRoleAssignments = newObject.FirstUniqueAncestorSPGuid == newObject.SPGuid,
                    Url = list.AbsoluteUrl,
                    ListTemplateTypeID = list.BaseTemplate,
                    LastUpdated = list.Items.Any() ? (DateTime?) null : list.LastUpdated,
                    CreatedOn = list.CreatedOn,
                    CreatedBy = list.Author,
                    ModifiedBy = null
                };
                rootObject = newObject;
            }
            else //OneDrive
            {
                // The documents list is recorded as a unique root web under the list's ID, using
                // the parent web's title, URL and dates, and it replaces the current web record.
                _currentWebSecurable = new SharePointSecurableData
                {
                    Name = list.ParentWeb.Title,
                    SPObjectTypeID = (int) SharePointObjectTypeEnum.Web,
                    SPGuid = list.ID,
                    ParentSPGuid = list.ID,
                    FirstUniqueAncestorGuid = list.ID,
                    IsRootWeb = true,
                    HasUniqueRoleAssignments = true,
                    Url = list.ParentWeb.AbsoluteUrl,
                    LastUpdated = list.Items.Any() ? (DateTime?)null : list.ParentWeb.LastUpdated,
                    CreatedOn = list.ParentWeb.CreatedOn,
                    CreatedBy = null,
                    ModifiedBy = null
                };
                // Cached under the list ID so that items whose ParentObjectID is the list ID can
                // find their root.
                var parentList = new SPObjectsCacheEntry(list.ID, (int) SharePointObjectTypeEnum.Web)
                {
                    FirstUniqueAncestorSPGuid = list.ID,
                    ParentSPGuid = list.ID
                };
                _objectsSiteLevelCache.AddObjectToCache(parentList);
                rootObject = parentList;
            }

            if (_isOneDriveDocumentsList)
            {
                // Waits synchronously for the tenant; when the tenant protects OneDrive privacy,
                // the method returns before any item, sharing link or LastUpdated rollup is
                // handled, but AddListToCommitableCache still commits the web record built above.
                var tenant = _tenantRepository.GetTenantBySpId(list.SiteCollection.TenantId).GetAwaiter().GetResult();
                if (tenant.ProtectOneDrivePrivacy)
                {
                    return;
                }
            }

            DateTime? listItemsLatestUpdate = null;
	        if (shouldProcessListItems)
	        {
		        var items = list.Items.ToList();
		        NumberOfListItems += items.Count;
		        // Only items with unique permissions that have reader_, writer_ or SharingLinks.
		        // members are queried. Those that also match the flexible-group filter go to the
		        // REST call and the rest go to this call, so no item is queried twice; results are
		        // keyed by ItemId.
		        var itemsSharingInfoFromCam = list.GetItemSharingLinks(from x in items where isApproachOneApplicableFilter(x) && !isApproachTwoApplicableFilter(x) select x).ToDictionary(x => x.Item.ItemId, x => x); //these must be loaded by CAML, as we are required the sharing links that are not reported by using SP client object model
                var itemsSHaringLinksFromRest = list.GetItemSharingLinksREST(from x in items where isApproachOneApplicableFilter(x) && isApproachTwoApplicableFilter(x) select x);
				foreach (var itemSharingLinks in itemsSHaringLinksFromRest)
				{
					if (itemSharingLinks != null)
					{
						itemsSharingInfoFromCam.Add(itemSharingLinks.Item.ItemId, itemSharingLinks);
					}
				}
				// Items are placed level by level: each pass handles items whose parent is already
				// in objects and defers the rest. Example: a file listed before its folder is
				// placed on the next pass. Items still unplaced after 50 passes are dropped.
				var remainingIterations = 50;
				var objects = new Dictionary<Guid, SPObjectsCacheEntry>();
		        // Seeding with the root entry lets top-level items, whose ParentObjectID is the
		        // list ID, be placed on the first pass.
		        objects[list.ID] = rootObject;
		        while (items.Any() && remainingIterations > 0)
		        {
			        var newItems = new List<ClientListItem>();
			        foreach (var item in items)
			        {
				        // The parent has not been placed yet, so the item is retried on the next
				        // pass.
				        if (!objects.ContainsKey(item.ParentObjectID))
				        {
					        newItems.Add(item);
					        continue;
				        }

				        var parent = objects[item.ParentObjectID];
				        var itemLoaded = new SharePointSecurableData
				        {
					        SPGuid = item.ID,
					        ParentSPGuid = parent.SPGuid,
					        HasUniqueRoleAssignments = item.HasUniqueRoleAssignments,
					        FirstUniqueAncestorGuid = item.HasUniqueRoleAssignments
						        ? item.ID
						        : parent.FirstUniqueAncestorSPGuid,
					        Name = item.Title,
					        SPObjectTypeID = (int) item.ObjectType,
					        CreatedOn = item.CreatedOn,
					        LastUpdated = item.LastUpdated,
					        Url = item.AbsoluteUrl,
					        IsRootWeb = false
				        };

				        // Keeps the latest item date for the list and web rollup below.
				        listItemsLatestUpdate = getLastUpdateValue(listItemsLatestUpdate, item.LastUpdated);

				        // Registering the item lets its children be placed later in this pass or
				        // in following passes.
				        objects.Add(itemLoaded.SPGuid, new SPObjectsCacheEntry(itemLoaded.SPGuid, itemLoaded.SPObjectTypeID)
				        {
					        FirstUniqueAncestorSPGuid = itemLoaded.FirstUniqueAncestorGuid,
					        ParentSPGuid = itemLoaded.ParentSPGuid
				        });

				        // Role assignments are read only for items with unique permissions; other
				        // items rely on FirstUniqueAncestorGuid.
				        if (itemLoaded.HasUniqueRoleAssignments)
				        {
					        roleAssignmentsManager.ProcessRoleAssignments(item);
					        NumberOfObjectsWithUniquePermissions++;
				        }

				        _sharePointObjectsCollectionToCommit.AddItem(itemLoaded);

				        // Sharing info is matched by ItemId, not by the item GUID.
				        if (itemsSharingInfoFromCam.TryGetValue(item.ItemId, out var itemSharingInfo))
				        {
					        foreach (var link in itemSharingInfo.SharingLinks)
					        {
						        if (string.IsNullOrEmpty(link.Url))
							        continue; //ignore non runtime sharing links - those are ready to be created sharing links
						        if (link.Kind == SharingLinkKindEnum.OwnerShareLink ||
						            link.Kind == SharingLinkKindEnum.Uninitialized) //route around Microsoft bug https://techcommunity.microsoft.com/t5/sharepoint-developer/incorrect-sharing-links-reported-for-oal-overlapping/m-p/181522#M12561
							        continue;
						        var sharingLinkData = new SharePointSharingLink
						        {
							        SharePointObjectGuid = itemLoaded.SPGuid,
							        CreatedOn = link.CreatedOn,
							        ExpiresOn = link.ExpiresOn,
							        SharingLinkKindID = (int) link.Kind,
							        LinkUrl = link.Url,
							        RequiresPassword = link.RequiresPassword
						        };
						        // Builds the group name that the principals manager collected for
						        // this link, e.g. an AnyoneView link with share S on item G gives
						        // "SharingLinks.G.AnyoneView.S"; with no match AssociatedGroupSPID
						        // stays null.
						        var associatedPermissionGroupNameTag = $"SharingLinks.{itemLoaded.SPGuid}.{getSharingLinkKindUrlTag(link.Kind)}.{link.ShareId}";
						        if (_principalsManager.SPGroupIDLookup.ContainsKey(associatedPermissionGroupNameTag))
							        sharingLinkData.AssociatedGroupSPID =
								        _principalsManager.SPGroupIDLookup[associatedPermissionGroupNameTag];

						        _sharePointSharingLinks.AddItem(sharingLinkData);
					        }
				        }
			        }

			        // Only the deferred items are tried again, and the pass budget shrinks by one.
			        items = newItems; //continue with next portion of items
			        remainingIterations--;
		        }
	        }

            // Outside the OneDrive path, item dates roll into the list and the list's date rolls
            // into the web; on the OneDrive path, item dates go straight into the web record.
            if (_listSecurableObject != null)
            {
                _listSecurableObject.LastUpdated = getLastUpdateValue(_listSecurableObject.LastUpdated, listItemsLatestUpdate);
                _currentWebSecurable.LastUpdated = getLastUpdateValue(_currentWebSecurable.LastUpdated, _listSecurableObject.LastUpdated);
            }
            else
            {
                _currentWebSecurable.LastUpdated = getLastUpdateValue(_currentWebSecurable.LastUpdated, listItemsLatestUpdate);
            }
        }
     
        /// <summary>
        /// Each Owner* kind maps to the OwnerShareLink tag. Any other unlisted kind throws
        /// NotImplementedException, which ends the ProcessList call.
        /// </summary>
        private string getSharingLinkKindUrlTag(SharingLinkKindEnum sharingLinkKind)
        {
            switch (sharingLinkKind)
            {
                case SharingLinkKindEnum.AnyoneView:
                    return SharingLinkKindEnum.AnyoneView.ToString();
                case SharingLinkKindEnum.AnyoneEdit:
                    return SharingLinkKindEnum.AnyoneEdit.ToString();
                case SharingLinkKindEnum.OrganizationView:
                    return SharingLinkKindEnum.OrganizationView.ToString();
                case SharingLinkKindEnum.OrganizationEdit:
                    return SharingLinkKindEnum.OrganizationEdit.ToString();
                case SharingLinkKindEnum.OwnerShareLink:
                case SharingLinkKindEnum.OwnerMailTo:
                case SharingLinkKindEnum.OwnerDefaultShareLink:
                    return SharingLinkKindEnum.OwnerShareLink.ToString();
                default:
                    throw new NotImplementedException();

            }
        }

        /// <summary>
        /// Climbs ParentSPGuid links through _webs, merging the date into each web and passing the
        /// merged value upward. It stops at an unregistered web or at a root, which is its own
        /// parent.
        /// </summary>
        private void updateParentWebsLastUpdatedValueRecursively(Guid id, DateTime? lastUpdated)
        {
            if (!_webs.ContainsKey(id))
                return;
            var webObj = _webs[id];
            webObj.LastUpdated = getLastUpdateValue(webObj.LastUpdated, lastUpdated);
            var parentWebGuid = webObj.ParentSPGuid;
            if (parentWebGuid == id)
                return;
            updateParentWebsLastUpdatedValueRecursively(parentWebGuid, webObj.LastUpdated);
        }

        /// <summary>
        /// Returns the later of two nullable dates, and a null never wins. Example: (null, t) gives
        /// t; (t2, t1) with t1 earlier gives t2.
        /// </summary>
        private DateTime? getLastUpdateValue(DateTime? lastValue, DateTime? newValue)
        {
            if (!newValue.HasValue)
                return lastValue;
            if (!lastValue.HasValue || lastValue < newValue)
                return newValue;
            return lastValue;
        }
     
        public int NumberOfListItems { get; private set; }
        public int NumberOfSubsites { get; private set; }
        public int NumberOfObjectsWithUniquePermissions { get; private set; }

        /// <summary>
        /// Registers the current web only when its ID matches, so this call must follow ProcessWeb
        /// and that web's lists. Ancestors not yet in _webs are skipped by the upward rollup, and a
        /// duplicate ID makes Add throw.
        /// </summary>
        public void AddWebToDictionary(ClientWeb clientWeb)
        {
            if (_currentWebSecurable != null)
            {
                if (clientWeb.ID.Equals(_currentWebSecurable.SPGuid))
                {
                    _webs.Add(clientWeb.ID, _currentWebSecurable);
                    updateParentWebsLastUpdatedValueRecursively(_currentWebSecurable.ParentSPGuid, _currentWebSecurable.LastUpdated);
                }
            }
        }
        /// <summary>
        /// All registered webs are added in one batch; nothing is added when none were registered.
        /// </summary>
        public void AddWebsToCommitableCache()
        {
            if (_webs == null || !_webs.Any())
                return;
            _sharePointObjectsCollectionToCommit.AddItems(_webs.Values.ToList<ISharePointObjectCrawlerEntries>());
        }

        /// <summary>
        /// For a OneDrive documents list, the web record built in ProcessList is committed;
        /// otherwise the list record is committed only when its ID matches.
        /// </summary>
        public void AddListToCommitableCache(ClientList clientList)
        {
            if (_isOneDriveDocumentsList && _currentWebSecurable != null)
            {
                _sharePointObjectsCollectionToCommit.AddItem(_currentWebSecurable);
                return;
            }
            if (_listSecurableObject != null)
            {
                if (clientList.ID.Equals(_listSecurableObject.SPGuid))
                {
                    _sharePointObjectsCollectionToCommit.AddItem(_listSecurableObject);
                }
            }
        }
        
        /// <summary>
        /// One web, list or item row for the object commit cache.
        /// </summary>
        private class SharePointSecurableData : ISharePointObjectCrawlerEntries
        {
            public string Name { get; set; }
            public int SPObjectTypeID { get; set; }
            public Guid SPGuid { get; set; }
            public Guid ParentSPGuid { get; set; }
            public Guid FirstUniqueAncestorGuid { get; set; }
            public bool IsRootWeb { get; set; }
            public bool HasUniqueRoleAssignments { get; set; }
            public string Url { get; set; }
            public int? ContentTypeID { get; set; }
            public DateTime? LastUpdated { get; set; }
            public DateTime? CreatedOn { get; set; }
            public string CreatedBy { get; set; }
            public string ModifiedBy { get; set; }
            public int? ListTemplateTypeID { get; set; }
        }

        /// <summary>
        /// One sharing link row tied to an item GUID, with the SP ID of its group when one is
        /// found.
        /// </summary>
        private class SharePointSharingLink : ISharePointSharingLinksCrawlerEntries
        {
            public Guid SharePointObjectGuid { get; set; }
            public DateTime? CreatedOn { get; set; }
            public DateTime? ExpiresOn { get; set; }
            public int SharingLinkKindID { get; set; }
            public string LinkUrl { get; set; }
            public int? AssociatedGroupSPID { get; set; }
            public bool RequiresPassword { get; set; }
        }

        /// <summary>
        /// True when an item with unique permissions has a member whose login contains reader_,
        /// writer_ or SharingLinks., ignoring case; items that inherit permissions always give
        /// false.
        /// </summary>
        internal static bool isApproachOneApplicableFilter(ClientListItem item)
		{
            if (item.HasUniqueRoleAssignments)
                return item.RoleAssignments.Any(x =>
                    x.Member.LoginName.IndexOf("SHAREPOINT\\reader_", StringComparison.OrdinalIgnoreCase) != -1 ||
                    x.Member.LoginName.IndexOf("SHAREPOINT\\writer_", StringComparison.OrdinalIgnoreCase) != -1 ||
                    x.Member.LoginName.IndexOf("SharingLinks.", StringComparison.OrdinalIgnoreCase) != -1);
            return false;
        }

        /// <summary>
        /// A narrower test that picks items for the REST call: a member login containing both
        /// SharingLinks. and Flexible that is a group with no users.
        /// </summary>
        internal static bool isApproachTwoApplicableFilter(ClientListItem item)
        {
            if (item.HasUniqueRoleAssignments)
                return item.RoleAssignments.Any(x =>
                    x.Member.LoginName.IndexOf("SharingLinks.", StringComparison.OrdinalIgnoreCase) != -1 &&
                    x.Member.LoginName.IndexOf("Flexible", StringComparison.OrdinalIgnoreCase) != -1 &&
                    x.Member is ClientGroup group && !group.Users.Any());
            return false;
        }
    }
}
