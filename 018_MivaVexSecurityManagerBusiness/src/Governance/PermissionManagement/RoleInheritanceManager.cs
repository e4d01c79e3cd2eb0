/*
 * Breaks or restores permission inheritance on SharePoint objects given by database ids and
 * reports progress for each one. ChangeInheritance turns the ids into client object identities.
 * For each identity it creates a crawler, attaches a handler to SpObjectCrawlingStarted and crawls
 * only that object. The handler makes the change, removes sharing links recorded in the report
 * repository when restoring, stores the new inheritance flag and sends a progress update.
 * Restoring can walk downward: webs into subsites and lists, document libraries into items with
 * unique permissions, folders into all descendant items. A failure on one object is logged and
 * reported as failed, and the remaining objects are still processed.
 */
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.Base.DTO.Permissions;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.Notifier.DTO.PermissionActions;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Governance.SharePointCrawlerFactory;
using MivaVex.SecurityManager.Business.SharePoint.Crawling;
using MivaVex.SecurityManager.SPO;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Enums;
using MivaVex.SecurityManager.SPO.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Governance.PermissionManagement
{
    public class RoleInheritanceManager
    {
        private readonly IObjectIdentityService _objectIdentityService;
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        private readonly ISharePointCrawlerFactory _sharePointCrawlerFactory;
        private readonly IReportRepository _reportRepository;
        private readonly IPointAuthenticationContext _pointAuthenticationContext;
        private readonly IPointSecurityContext _pointSecurityContext;

        public RoleInheritanceManager(IPointAuthenticationContext actionAuthenticationContext, IObjectIdentityService objectIdentityService,
            ISharePointObjectsRepository sharePointObjectsRepository, ISharePointCrawlerFactory sharePointCrawlerFactory, 
            IReportRepository reportRepository, IPointSecurityContext pointSecurityContext)
        {
            _pointAuthenticationContext = actionAuthenticationContext;
            _objectIdentityService = objectIdentityService;
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _sharePointCrawlerFactory = sharePointCrawlerFactory;
            _reportRepository = reportRepository;
            _pointSecurityContext = pointSecurityContext;
        }

        public async Task ChangeInheritance(InheritanceModelDTO model, IProgressNotifier progressNotifier)
        {
            // An empty id list returns before OnJobStarted, so no start or finish notification is
            // sent.
            if (!model.DatabaseIds.Any())
            {
                return;
            }

            // The announced total is the number of database ids, even if fewer identities come
            // back.
            progressNotifier.OnJobStarted(new InitialEntityDTO(model.DatabaseIds.Count));

            int counter = 0;

            IEnumerable<ClientObjectIdentity> clientObjects = await _objectIdentityService.CreateClientObjectIdentities(model.DatabaseIds, model.TenantId);
            
            foreach (ClientObjectIdentity objectIdentity in clientObjects)
            {
                // A new crawler is created for each object, so each handler is attached to exactly
                // one crawl.
                SharePointCrawler sharePointCrawler = _sharePointCrawlerFactory.Create(model.TenantId, _pointSecurityContext, true);

                // The handler can receive a null object. That case is skipped without a progress
                // update and does not advance the counter.
                sharePointCrawler.SpObjectCrawlingStarted += (sender, args) =>
                {
                    if (args.SpDocKitSpObject == null)
                    {
                        return;
                    }

                    int connectedScDbId = args.SpDocKitSpObject.SiteCollection.ConnectedScDbId;
                    string scTitle = args.SpDocKitSpObject.SiteCollection.RootWeb.Title;
                    int databaseId = args.DatabaseId;
                    string title = args.SpDocKitSpObject.Title;

                    // counter is captured by every handler in this call, so ++counter numbers
                    // processed objects 1, 2, 3 in the order their handlers run.
                    ChangeInheritanceDTO changeInheritanceAction = new ChangeInheritanceDTO(databaseId, title, ++counter, connectedScDbId, scTitle)
                    {
                        EntityType = EntityTypeEnum.SharePointObject
                    };

                    try
                    {
                        // Inheritance is broken only on objects that currently inherit, and
                        // restored only on objects that have unique assignments. On restore,
                        // sharing links are removed whether or not the object had unique
                        // assignments.
                        if (model.IsBreak)
                        {
                            if (!args.SpDocKitSpObject.HasUniqueRoleAssignments)
                            {
                                breakRoleInheritance(args);
                            }
                        }
                        else
                        {
                            if (args.SpDocKitSpObject.HasUniqueRoleAssignments)
                            {
                                RestoreRoleInheritance(args, model.InheritanceRecursiveRestore);
                            }

                            // The handler is a synchronous lambda, so it blocks on the task. Any
                            // exception thrown by the link removal lands in the catch below.
                            RemoveSharingLinks(model.TenantId, args.DatabaseId, model.InheritanceRecursiveRestore).GetAwaiter().GetResult();
                        }

                        //Update DB
                        _sharePointObjectsRepository.UpdatePermissionInheritance(model.TenantId, new List<int>() { args.DatabaseId }, model.IsBreak);

                        // A success update is sent only after the database flag has been written.
                        progressNotifier.OnJobUpdated(changeInheritanceAction);
                    }
                    catch (Exception e)
                    {
                        // The failure is reported as a Failed step carrying the exception message,
                        // and the loop moves on to the next object.
                        LogManager.WriteException(e, $"Failed to change permission inheritance on {changeInheritanceAction.DisplayName}.");

                        changeInheritanceAction.LoadingStepStatus = LoadingStepStatusEnum.Failed;

                        changeInheritanceAction.ErrorMessage = e.Message;

                        progressNotifier.OnJobUpdated(changeInheritanceAction);
                    }
                };

                // Each crawl runs inside a Structure load-profile scope, which is disposed as soon
                // as that crawl ends.
                using (new SharePointClientProfileScope(ClientLoadProfileEnum.Structure))
                {
                    // The crawler visits only this item. Any recursion happens in the restore
                    // methods, not in the crawler.
                    sharePointCrawler.StartCrawlingSingleObject(objectIdentity, _pointAuthenticationContext, CrawlerDepthEnum.OnlyCurrentItem);
                }
            }

            // Called after the loop even when some objects failed.
            progressNotifier.OnJobFinished();
        }

        private static void breakRoleInheritance(SpObjectCrawlingEventArgs args)
        {
            args.SpDocKitSpObject.BreakRoleInheritance(true);            
        }

        public async Task RemoveSharingLinks(int tenantId, int objectDatabaseId, bool recursive)
        {
            // Loads link data for the object and its descendants. When not recursive, only rows
            // whose ItemDatabaseID equals the object's id are kept, so for object 10 a row for
            // descendant item 12 is dropped.
            IEnumerable<SharingLinksData> returnData = await _reportRepository.GetSharingAccessLinksForDescendants(tenantId, new List<int>() { objectDatabaseId });

            IEnumerable<SharingLinksData> sharingLinksFilteredByRecursive = recursive ? returnData : returnData.Where(x => x.ItemDatabaseID == objectDatabaseId);

            var tasks = new List<Task>();

            foreach (SharingLinksData link in sharingLinksFilteredByRecursive)
            {
                // All removals start at once. Task.WhenAll waits for every one to finish and then
                // throws if any of them failed.
                tasks.Add(_sharePointObjectsRepository.RemoveSharingLinkAsync(link.SiteID, link.ItemDatabaseID, link.SharingLinkKindID, 
                    link.AssociatedSharePointGroupID));
            }

            await Task.WhenAll(tasks);
        }

        public void RestoreRoleInheritance(SpObjectCrawlingEventArgs args, bool recursiveRestore)
        {
            var cso = args.SpDocKitSpObject;

            // Only webs, lists and list items are handled; any other object type is left
            // unchanged.
            if (cso is ClientWeb web)
            {
                restoreRoleInheritanceOnWeb(web, recursiveRestore);
            }
            else if (cso is ClientList list)
            {
                restoreRoleInheritanceOnList(list, recursiveRestore);
            }
            else if (cso is ClientListItem listItem)
            {
                restoreRoleInheritanceOnListItem(listItem, recursiveRestore);
            }
        }

        private void restoreRoleInheritanceOnWeb(ClientWeb web, bool recursiveRestore)
        {
            // The root web itself is never restored. With recursion, its subsites and lists still
            // are.
            if (!web.IsRootWeb)
            {
                restoreRoleInheritanceOnObject(web);
            }

            if (!recursiveRestore)
            {
                return;
            }

            foreach (ClientWeb sWeb in web.SubSites)
            {
                restoreRoleInheritanceOnWeb(sWeb, true);
            }

            foreach (ClientList list in web.Lists)
            {
                restoreRoleInheritanceOnList(list, true);
            }
        }

        private static void restoreRoleInheritanceOnList(ClientList list, bool recursiveRestore)
        {
            restoreRoleInheritanceOnObject(list);

            // Only document libraries are walked into their items; other lists stop at the list
            // itself.
            if (!recursiveRestore || list.BaseType != BaseTypeEnum.DocumentLibrary)
            {
                return;
            }

            // Only items in ItemsWithUniquePermissions are visited. Folders reached here are
            // restored without walking their contents.
            foreach (ClientCSOMListItem listItem in list.ItemsWithUniquePermissions)
            {
                restoreRoleInheritanceOnObject(listItem);
            }
        }

        private static void restoreRoleInheritanceOnListItem(ClientListItem listItem, bool recursiveRestore)
        {
            restoreRoleInheritanceOnObject(listItem);

            // Only folders recurse. All their descendants at every depth are restored directly,
            // each one on its own.
            if (!recursiveRestore || listItem.ObjectType != SharePointObjectTypeEnum.Folder)
            {
                return;
            }

            IEnumerable<ClientListItem> subItems = getFolderSubItems(listItem);

            foreach (ClientListItem subFolderItem in subItems)
            {
                restoreRoleInheritanceOnObject(subFolderItem);
            }
        }

        private static void restoreRoleInheritanceOnObject(ClientSecurableObject cso)
        {
            // Objects that already inherit are skipped, so each restore call targets only objects
            // with unique assignments.
            if (!cso.HasUniqueRoleAssignments)
            {
                return;
            }

            cso.RestoreRoleInheritance();
        }

        /// <summary>
        /// Collects every descendant of a folder, level by level. The parent list's items are
        /// grouped once by ParentObjectID, and each level's item IDs are used to look up the next
        /// level's children.
        /// </summary>
        private static IEnumerable<ClientListItem> getFolderSubItems(ClientListItem folderItem)
        {
            if (folderItem.ObjectType != SharePointObjectTypeEnum.Folder)
            {
                return new List<ClientListItem>();
            }

            var subItemsResult = new List<ClientListItem>();

            Guid folderId = folderItem.ID;

            var potentialParents = new HashSet<Guid>();

            //O(n) - much more effective than doing a loop in a loop
            Dictionary<Guid, List<ClientListItem>> listItemsByParentsDictionary = folderItem.ParentList.Items
                .GroupBy(x => x.ParentObjectID).ToDictionary(x => x.Key, y => y.ToList());

            // A folder with no children returns an empty list right away.
            if (listItemsByParentsDictionary.ContainsKey(folderId))
            {
                subItemsResult.AddRange(listItemsByParentsDictionary[folderId]);

                foreach (var subFolderItem in subItemsResult)
                {
                    potentialParents.Add(subFolderItem.ID);
                }
            }
            else
            {
                return subItemsResult;
            }

            // Example: folder F contains folder A, and A contains file B. The first level adds A.
            // This pass adds B. B has no children, so the loop stops and the result is [A, B].
            do
            {
                var newPotentialParents = new HashSet<Guid>();

                foreach (Guid potentialParent in potentialParents)
                {
                    if (listItemsByParentsDictionary.ContainsKey(potentialParent))
                    {
                        List<ClientListItem> subItems = listItemsByParentsDictionary[potentialParent];

                        subItemsResult.AddRange(subItems);

                        foreach (ClientListItem subFolderItem in subItems)
                        {
                            newPotentialParents.Add(subFolderItem.ID);
                        }
                    }
                }

                potentialParents = newPotentialParents;
            }
            while (listItemsByParentsDictionary.Keys.Any(x => potentialParents.Contains(x)));

            return subItemsResult;
        }

    }
}
