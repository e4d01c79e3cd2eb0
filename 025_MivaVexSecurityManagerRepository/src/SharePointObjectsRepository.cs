/*
 * Reads and updates stored SharePoint object data per tenant: object trees, child listings, drill
 * paths, role assignments, permission inheritance, sharing links, and file or unique-permission
 * counts. Stored-procedure calls go through Dapper on a connection from
 * SqlUtilities.PointSqlConnection, opened with the SqlUtilities retry helpers. Single-entity
 * lookups and role-assignment edits use the Entity Framework SSMEntities context instead. Lists of
 * ids are wrapped in FilterIDsType rows and sent with CopyToTable as table parameters. Flat node
 * lists from the structure procedures are grouped into parent-keyed dictionaries whose -1 key
 * holds nodes without a parent, and EditRoleAssignments first deletes and saves, then reuses
 * AddRoleAssigments to insert what is missing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Dapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.TableTypes;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Base.Utilities.FilterUtilities;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.DataLayer;
using MivaVex.Standard.Reflection;

namespace MivaVex.SecurityManager.Repository
{
    /// <summary>
    /// Keeps no shared data connection: every method opens and disposes its own SqlConnection or
    /// SSMEntities instance inside a using block, so no call depends on an earlier one having run.
    /// </summary>
    public class SharePointObjectsRepository : ISharePointObjectsRepository
    {
        /// <summary>
        /// Used only by GetSharePointObjectByIdAsync(int?, ...) to turn a loaded
        /// SharePointSiteObject entity into a SharePointObjectInfo.
        /// </summary>
        private readonly IMapper _mapper;

        public SharePointObjectsRepository(IMapper mapper)
        {
            _mapper = mapper;
        }

        /// <summary>
        /// Loads the flat structure through GetStructureAsync and indexes it by parent so a caller
        /// can walk the tree top-down. Key -1 holds root nodes (null ParentID), and every other key
        /// is a parent ID mapped to its direct children. Example: nodes 1 (no parent), 2 and 3
        /// (parent 1) and 4 (parent 3) give {-1: [1], 1: [2, 3], 3: [4]}. Leaf nodes get no key, so
        /// callers must check ContainsKey or use TryGetValue. An empty id list still yields the -1
        /// key with an empty list.
        /// </summary>
        public async Task<Dictionary<int, List<SharePointObjectNode>>> GetMappedStructureAsync(
            int tenantId,
            List<int> sharePointObjectsId,
            ContentLevelDisplayEnum level,
            CancellationToken cancellationToken)
        {
            // Materialized so Count can size the dictionary and the sequence is enumerated once;
            // since GetStructureAsync sorts by ID, each child list comes out in ascending ID
            // order.
            var spObjects = (await GetStructureAsync(tenantId, sharePointObjectsId, level, cancellationToken))
                .ToList();
            //preinitialize dictionary is most optimal
            var result = new Dictionary<int, List<SharePointObjectNode>>(spObjects.Count)
            {
                {-1, new List<SharePointObjectNode>()}
            };

            // Initially group by parent id and remove parent.
            foreach (var sharePointObject in spObjects)
            {
                // A node whose parent is not part of the returned set still gets a key for that
                // parent ID; it is not moved under -1.
                if (sharePointObject.ParentID == null)
                {
                    result[-1].Add(sharePointObject);
                }
                else
                {
                    if (!result.ContainsKey(sharePointObject.ParentID.Value))
                    {
                        result[sharePointObject.ParentID.Value] = new List<SharePointObjectNode>();
                    }

                    result[sharePointObject.ParentID.Value].Add(sharePointObject);
                }
            }

            return result;
        }


        /// <summary>
        /// Sends the root ids, the tenant, the SharePoint object type ids derived from
        /// contentLevels and the depth limit levels (32 by default) to GetSharePointStructure, and
        /// returns the rows sorted by ID. Which types are kept is decided by
        /// ContentLevelDisplayUtility, not here.
        /// </summary>
        public async Task<IEnumerable<SharePointObjectNode>> GetStructureAsync(
            int tenantId,
            List<int> rootObjectIds,
            ContentLevelDisplayEnum contentLevels,
            CancellationToken cancellationToken,
            int levels = 32)
        {
            IReadOnlyList<int> filterTypes =
                ContentLevelDisplayUtility.ToSharePointObjectTypeIds(contentLevels);

            //Prevent Error in PROC with empty table
            if (!rootObjectIds.Any())
            {
                // Returning here means the procedure is never called and no connection is opened
                // for an empty root list.
                return new List<SharePointObjectNode>(0);
            }

            // One table row per root id; duplicate ids in rootObjectIds are kept as duplicate
            // rows.
            List<FilterIDsType> rootObjectFilterIDs = new List<FilterIDsType>();

            foreach (var rootObjectId in rootObjectIds)
            {
                rootObjectFilterIDs.Add(new FilterIDsType(rootObjectId));
            }

            List<FilterIDsType> sharePointObjectFilterTypeIds = new List<FilterIDsType>();

            foreach (var sharePointObjectTypeId in filterTypes)
            {
                sharePointObjectFilterTypeIds.Add(new FilterIDsType(sharePointObjectTypeId));
            }

            // The connection is disposed when the using block ends, after the awaited query has
            // produced its rows.
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                var results =
                    await SqlUtilities.OpenWithRetryAsync(connection,
                        c => c.QueryAsync<SharePointObjectNode>(new CommandDefinition("[dbo].[GetSharePointStructure]",
                            new
                            {
                                rootObjectFilterIDs = rootObjectFilterIDs.CopyToTable(),
                                tenantId,
                                spObjectTypeFilterIds = sharePointObjectFilterTypeIds.CopyToTable(),
                                maxDepth = levels
                            }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));

                // Sorting by ID gives GetMappedStructureAsync children in ascending ID order
                // whatever order the procedure returns.
                return results.OrderBy(x => x.ID);
            }
        }

        /// <summary>
        /// Works like GetMappedStructureAsync but for whole sites through
        /// GetSiteUniqueItemsSharePointStructure, with no depth parameter. Rows are grouped by
        /// generateMappedStructure in the order the procedure returns them, not sorted by ID.
        /// Unlike GetMappedStructureAsync, an empty siteIds list returns a dictionary without the
        /// -1 key.
        /// </summary>
        public async Task<Dictionary<int, List<SharePointObjectNode>>> GetOnlyUniqueItemsMappedStructureAsync(
            int tenantId, List<int> siteIds,
            ContentLevelDisplayEnum contentLevels, CancellationToken cancellationToken)
        {
            IReadOnlyList<int> filterTypes =
                ContentLevelDisplayUtility.ToSharePointObjectTypeIds(contentLevels);

            //Prevent Error in PROC with empty table
            if (!siteIds.Any())
            {
                return new Dictionary<int, List<SharePointObjectNode>>();
            }

            List<FilterIDsType> sitesFilterIDs = new List<FilterIDsType>();

            siteIds.ForEach(siteId => { sitesFilterIDs.Add(new FilterIDsType(siteId)); });

            List<FilterIDsType> sharePointObjectFilterTypeIds = new List<FilterIDsType>();

            foreach (var sharePointObjectTypeId in filterTypes)
            {
                sharePointObjectFilterTypeIds.Add(new FilterIDsType(sharePointObjectTypeId));
            }

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                var results =
                    await SqlUtilities.OpenWithRetryAsync(connection,
                        c => c.QueryAsync<SharePointObjectNode>(new CommandDefinition("[dbo].[GetSiteUniqueItemsSharePointStructure]",
                            new
                            {
                                tenantId,
                                sitesFilterIDs = sitesFilterIDs.CopyToTable(),
                                spObjectTypeFilterIds = sharePointObjectFilterTypeIds.CopyToTable(),
                            }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));

                return generateMappedStructure(results);
            }
        }

        /// <summary>
        /// Groups the same way as GetMappedStructureAsync: -1 collects nodes with a null ParentID,
        /// and each other key is a ParentID holding its direct children in input order. An empty
        /// input yields only the -1 key with an empty list.
        /// </summary>
        private static Dictionary<int, List<SharePointObjectNode>> generateMappedStructure(
            IEnumerable<SharePointObjectNode> sharePointObjects)
        {
            //preinitialize dictionary is most optimal
            var result = new Dictionary<int, List<SharePointObjectNode>>
            {
                {-1, new List<SharePointObjectNode>()}
            };

            // Initially group by parent id and remove parent.
            foreach (var sharePointObject in sharePointObjects)
            {
                if (sharePointObject.ParentID == null)
                {
                    result[-1].Add(sharePointObject);
                }
                else
                {
                    if (!result.ContainsKey(sharePointObject.ParentID.Value))
                    {
                        result[sharePointObject.ParentID.Value] = new List<SharePointObjectNode>();
                    }

                    result[sharePointObject.ParentID.Value].Add(sharePointObject);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the permissions that apply to one object, together with whether the object
        /// itself has unique role assignments. Permissions are read for a single scope, the
        /// object's FirstUniqueAncestorID. Every principal, principal type, status and permission
        /// level is allowed, so GetRoleAssignmentsForScopeIdsAsync sends empty filter tables and
        /// does no principal filtering in memory.
        /// </summary>
        public async Task<(IEnumerable<SpObjectPermission>, bool)> GetObjectPermissionsAsync(int tenantId,
            int spObjectId, CancellationToken cancellationToken)
        {
            var filterValues = new FilterValue<int>();

            bool hasUniqueRoleAssignments;

            using (var ssmEntities = new SSMEntities())
            {
                // The entity read finishes and its context is disposed before the Dapper query
                // opens its own connection.
                var sp = ssmEntities.SharePointSiteObjects.FirstOrDefault(x => x.ID == spObjectId);

                // When the object is not found, hasUniqueRoleAssignments is false and the scope
                // filter gets 0. A found object with a null FirstUniqueAncestorID also contributes
                // 0, so one scope value is always added.
                hasUniqueRoleAssignments = sp?.HasUniqueRoleAssignments ?? false;

                filterValues.Add(sp?.FirstUniqueAncestorID ?? 0);
            }

            // IsAllSelected makes GetRoleAssignmentsForScopeIdsAsync leave the matching table
            // parameter empty instead of listing values.
            var principalTypeFilterValue = new FilterValue<int>
            {
                IsAllSelected = true
            };
            var principalStatusFilterValue = new FilterValue<int>
            {
                IsAllSelected = true
            };
            var permissionLevelsFilterValue = new FilterValue<int>
            {
                IsAllSelected = true
            };

            var objectPermissions = await GetRoleAssignmentsForScopeIdsAsync(
                tenantId,
                filterValues,
                new FilterValue<int> {IsAllSelected = true},
                principalTypeFilterValue, principalStatusFilterValue,
                permissionLevelsFilterValue,
                cancellationToken);

            return (objectPermissions, hasUniqueRoleAssignments);
        }

        /// <summary>
        /// Fetches role assignments for the given scope ids through GetRoleAssignmentsForScopeIDs,
        /// passing principal type, status and permission level ids as table parameters. It then
        /// narrows the rows to the requested principals in memory. A filter whose IsAllSelected is
        /// set is sent as an empty table rather than its values. An empty scopeIds returns an empty
        /// list without touching the database.
        /// </summary>
        public async Task<IEnumerable<SpObjectPermission>> GetRoleAssignmentsForScopeIdsAsync(int tenantId,
            FilterValue<int> scopeIds,
            FilterValue<int> principalIDs,
            FilterValue<int> principalTypeIDs,
            FilterValue<int> principalStatusIDs,
            FilterValue<int> permissionLevelIDs,
            CancellationToken cancellationToken)
        {
            // Starts as an empty list so the early return hands back an empty sequence rather than
            // null.
            IEnumerable<SpObjectPermission> permissions = new List<SpObjectPermission>();

            if (!scopeIds.Any())
            {
                return permissions;
            }
            
            List<FilterIDsType> spObjectFilterIDs = new List<FilterIDsType>();

            foreach (var scopeId in scopeIds)
            {
                spObjectFilterIDs.Add(new FilterIDsType(scopeId));
            }

            List<FilterIDsType> principalTypeFilterIDs = new List<FilterIDsType>();

            // Only a filter that is not marked all-selected contributes rows; otherwise its table
            // stays empty.
            if (!principalTypeIDs.IsAllSelected)
            {
                foreach (var principalTypeId in principalTypeIDs)
                {
                    principalTypeFilterIDs.Add(new FilterIDsType(principalTypeId));
                }
            }

            List<FilterIDsType> principalStatusFilterTypeIds = new List<FilterIDsType>();

            if (!principalStatusIDs.IsAllSelected)
            {
                foreach (var principalStatusId in principalStatusIDs)
                {
                    principalStatusFilterTypeIds.Add(new FilterIDsType(principalStatusId));
                }
            }

            List<FilterIDsType> permissionLevelsFilterTypeIds = new List<FilterIDsType>();

            if (!permissionLevelIDs.IsAllSelected)
            {
                foreach (var permissionLevelId in permissionLevelIDs)
                {
                    permissionLevelsFilterTypeIds.Add(new FilterIDsType(permissionLevelId));
                }
            }

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                permissions = await SqlUtilities.OpenWithRetryAsync(connection, c =>
                    c.QueryAsync<SpObjectPermission>(new CommandDefinition(
                        "[dbo].[GetRoleAssignmentsForScopeIDs]", new
                        {
                            spObjectFilterIDs = spObjectFilterIDs.CopyToTable(),
                            tenantId,
                            principalTypeFilterTypeIDs = principalTypeFilterIDs.CopyToTable(),
                            principalStatusFilterTypeIDs = principalStatusFilterTypeIds.CopyToTable(),
                            filterPermissionLevelFilterTypeIDs = permissionLevelsFilterTypeIds.CopyToTable()
                        }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));
            }
            
            // No principal filter is applied when principalIDs is empty or marked all-selected;
            // ToList materializes the Dapper result before it is returned.
            if (!principalIDs.Any() || principalIDs.IsAllSelected)
            {
                return permissions.ToList();
            }

            // The HashSet makes each membership test constant time while scanning all permissions,
            // and duplicate principal ids collapse to one entry.
            HashSet<int> principalIdsSet = new HashSet<int>();

            foreach(var principalId in principalIDs)
            {
                principalIdsSet.Add(principalId);
            }

            List<SpObjectPermission> filteredPermissions = new List<SpObjectPermission>();

            foreach (var permission in permissions)
            {
                // Sharing-link rows are also matched by their negated GroupSharingLinkKindID. A
                // filter value of -3 selects rows whose GroupSharingLinkKindID is 3 as well as
                // rows whose PrincipalID is -3.
                int? sharingLinkPrincipal = null;

                if (permission.GroupSharingLinkKindID.HasValue)
                {
                    sharingLinkPrincipal = -permission.GroupSharingLinkKindID.Value;
                }

                // A row is kept if its PrincipalID or its negated sharing-link kind is in the set;
                // && binds tighter than ||, so the HasValue check guards only the second test.
                if (principalIdsSet.Contains(permission.PrincipalID) ||
                    sharingLinkPrincipal.HasValue && principalIdsSet.Contains(sharingLinkPrincipal.Value))
                {
                    filteredPermissions.Add(permission);
                }
            }
            return filteredPermissions;
        }

        /// <summary>
        /// Adds one role assignment for each id in roleSpIds that the principal does not already
        /// hold on the object, using the object's ConnectedSiteID. Example: stored RoleSPIDs {1, 2}
        /// and roleSpIds {2, 5} insert only 5. Throws when siteId ends up null, for example because
        /// no object has that id.
        /// </summary>
        public async Task AddRoleAssigments(int sharePointObjectId, int principalId, List<int> roleSpIds)
        {
            using (var context = new SSMEntities())
            {
                var siteId = context.SharePointSiteObjects.Find(sharePointObjectId)?.ConnectedSiteID;

                if (siteId is null)
                {
                    throw new NullReferenceException("Object can't be found");
                }

                //Load all role assignments for this object that are already in the db.
                var existingRoleAssignments = context.SharePointSiteRoleAssignments.Where(ra =>
                    ra.ConnectedSiteID == siteId && ra.SharePointObjectID == sharePointObjectId &&
                    ra.PrincipalID == principalId);

                // These queries are deferred: newSpsIds is evaluated when AddRange enumerates it,
                // so each id is compared with the assignments stored at that moment.
                var existingSpIds = existingRoleAssignments.Select(ra => ra.RoleSPID);

                var newSpsIds = roleSpIds.Where(spId => !existingSpIds.Contains(spId));

                var newRoleAssignments = newSpsIds.Select(spId => new SharePointSiteRoleAssignment()
                {
                    ConnectedSiteID = siteId.Value,
                    SharePointObjectID = sharePointObjectId,
                    PrincipalID = principalId,
                    RoleSPID = spId
                });

                // Nothing is written until SaveChangesAsync; if every id already exists, AddRange
                // receives an empty sequence and the save inserts nothing.
                context.SharePointSiteRoleAssignments.AddRange(newRoleAssignments);

                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Makes the principal's stored role ids on the object equal roleSpIds. It first deletes
        /// every assignment whose RoleSPID is not in the list and saves, then calls
        /// AddRoleAssigments to insert the missing ones. Example: stored {1, 2, 3} and roleSpIds
        /// {2, 4} delete 1 and 3, then add 4, leaving {2, 4}. An empty roleSpIds removes all of the
        /// principal's assignments on the object.
        /// </summary>
        public async Task EditRoleAssignments(int sharePointObjectId, int principalId, List<int> roleSpIds)
        {
            using (var context = new SSMEntities())
            {
                var siteId = context.SharePointSiteObjects.Find(sharePointObjectId)?.ConnectedSiteID;

                if (siteId is null)
                {
                    throw new NullReferenceException("Object can't be found");
                }

                //Load all role assignments for this object that are already in the db.
                var existingRoleAssignments = context.SharePointSiteRoleAssignments.Where(ra =>
                        ra.ConnectedSiteID == siteId && ra.SharePointObjectID == sharePointObjectId &&
                        ra.PrincipalID == principalId)
                    .Where(ra => !roleSpIds.Contains(ra.RoleSPID));

                context.SharePointSiteRoleAssignments.RemoveRange(existingRoleAssignments);

                // The deletions are committed here, before AddRoleAssigments runs in its own
                // SSMEntities context, so deletion and insertion are two separate saves.
                await context.SaveChangesAsync();

                await AddRoleAssigments(sharePointObjectId, principalId, roleSpIds);
            }
        }

        /// <summary>
        /// Deletes only the principal's assignments on the object whose RoleSPID appears in
        /// roleSpIds; ids with no stored assignment are ignored, and an empty list deletes nothing.
        /// </summary>
        public async Task RemoveRoleAssignments(int sharePointObjectId, int principalId, List<int> roleSpIds)
        {
            using (var context = new SSMEntities())
            {
                var siteId = context.SharePointSiteObjects.Find(sharePointObjectId)?.ConnectedSiteID;

                if (siteId is null)
                {
                    throw new NullReferenceException("Object can't be found");
                }

                List<SharePointSiteRoleAssignment> existingRoleAssignments = context.SharePointSiteRoleAssignments
                    .Where(ra =>
                        ra.ConnectedSiteID == siteId && ra.SharePointObjectID == sharePointObjectId &&
                        ra.PrincipalID == principalId)
                    .Where(x => roleSpIds.Contains(x.RoleSPID)).ToList(); //Break cached reference

                context.SharePointSiteRoleAssignments.RemoveRange(existingRoleAssignments);

                await context.SaveChangesAsync();
            }
        }


        /// <summary>
        /// The retry helper is used here only to open the connection; DeleteUserFromSite then runs
        /// as a plain Dapper ExecuteAsync without a cancellation token.
        /// </summary>
        public async Task DeleteUserFromSiteAsync(int siteID, int principalId)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.OpenWithRetryAsync(connection);

                await connection.ExecuteAsync("[dbo].[DeleteUserFromSite]", new
                {
                    siteID,
                    principalId
                }, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Returns the site role ids for the tenant in the order GetOrderedSharePointSiteRoleIDs
        /// yields them; nothing is re-sorted here.
        /// </summary>
        public async Task<IEnumerable<int>> GetOrderedSharePointSiteRoleIds(int tenantId,
            CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection,
                    c => c.QueryAsync<int>(new CommandDefinition(
                        "[dbo].[GetOrderedSharePointSiteRoleIDs]", new
                        {
                            tenantId,
                        }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// isBreak selects the procedure. UpdateBreakPermissionInheritance receives the tenant and
        /// the object ids, while UpdateRestorePermissionInheritance receives only the object ids.
        /// Each database id becomes one FilterIDsType row.
        /// </summary>
        public async Task UpdatePermissionInheritance(int tenantId, List<int> databaseIds, bool isBreak)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.OpenWithRetryAsync(connection);

                if (isBreak)
                {
                    await connection.ExecuteAsync("[dbo].[UpdateBreakPermissionInheritance]", new
                    {
                        tenantId,
                        spObjectIds = databaseIds.Select(x => new FilterIDsType(x)).CopyToTable(),
                    }, commandType: CommandType.StoredProcedure);
                }
                else
                {
                    await connection.ExecuteAsync("[dbo].[UpdateRestorePermissionInheritance]", new
                    {
                        spObjectIds = databaseIds.Select(x => new FilterIDsType(x)).CopyToTable(),
                    }, commandType: CommandType.StoredProcedure);
                }
            }
        }

        /// <summary>
        /// Sends the identifiers of one sharing link to RemoveSharingLink;
        /// associatedSharePointGroupID may be null and is then passed as a null parameter.
        /// </summary>
        public async Task RemoveSharingLinkAsync(int connectedSiteId, int spObjectID, int linkTypeID,
            int? associatedSharePointGroupID)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.OpenWithRetryAsync(connection);

                await connection.ExecuteAsync("[dbo].[RemoveSharingLink]", new
                {
                    connectedSiteId,
                    spObjectID,
                    linkTypeID,
                    associatedSharePointGroupID
                }, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Returns children objects. But only top-level children. If children have unique permissions and their children have unique permissions,
        /// only first level unique permissions will be mapped.
        /// </summary>
        public List<T> GetSpObjectChildren<T>(int? parentSpObjectDatabaseId, Func<SpObjectNodeExtended, T> mapperFunction,
            CancellationToken cancellationToken, bool includeParent = false) where T : BaseSpObjectTreeNode
        {
            return getSpObjectChildren<T, SpObjectNodeExtended>(parentSpObjectDatabaseId, mapperFunction,
                cancellationToken,
                "[dbo].[GetChildrenForParent]", includeParent);
        }

        /// <summary>
        /// Same lookup as GetSpObjectChildren, but through the Analytics procedure and mapping
        /// SharePointObjectNode rows instead of SpObjectNodeExtended.
        /// </summary>
        public List<T> GetSpObjectChildrenForAnalytics<T>(int? parentSpObjectDatabaseId,
            Func<SharePointObjectNode, T> mapperFunction,
            CancellationToken cancellationToken, bool includeParent = false) where T : BaseSpObjectTreeNode
        {
            return this.getSpObjectChildren<T, SharePointObjectNode>(parentSpObjectDatabaseId, mapperFunction,
                cancellationToken,
                "[Analytics].[GetChildrenForParent]", includeParent);
        }

        /// <summary>
        /// Runs procedureName synchronously for the parent id, maps each row with mapperFunction,
        /// and sorts the mapped nodes. A null parent id returns an empty list without querying.
        /// </summary>
        private List<T> getSpObjectChildren<T, K>(int? parentSpObjectDatabaseId, Func<K, T> mapperFunction,
            CancellationToken cancellationToken, string procedureName, bool includeParent = false)
            where T : BaseSpObjectTreeNode where K : ISharePointObjectNode
        {
            List<T> results = new List<T>();

            if (parentSpObjectDatabaseId is null)
            {
                return results;
            }

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                // ToList reads all rows before mapping starts, so mapperFunction runs on buffered
                // data while the connection is still open.
                foreach (var spo in
                         SqlUtilities.OpenWithRetry(connection,
                             c => c.Query<K>(new CommandDefinition(procedureName,
                                 new
                                 {
                                     spObjectDatabaseId = parentSpObjectDatabaseId.Value
                                 }, commandType: CommandType.StoredProcedure,
                                 cancellationToken: cancellationToken))).ToList())
                {
                    var treeNode = mapperFunction.Invoke(spo);

                    results.Add(treeNode);
                }

                // ListItem gets the sort key 100 instead of its own enum value, while every other
                // type sorts by its enum value; nodes with the same key are then ordered by Name.
                results = results.OrderBy(x =>
                        x.SharePointObjectType == SharePointObjectTypeEnum.ListItem
                            ? 100
                            : (int) x.SharePointObjectType)
                    .ThenBy(x => x.Name).ToList();

                return results;
            }
        }

        /// <summary>
        /// Returns unmapped, unsorted rows from the same GetChildrenForParent procedure that
        /// GetSpObjectChildren uses, asynchronously and without a cancellation token.
        /// </summary>
        public async Task<IEnumerable<SpObjectNodeExtended>> GetChildrenObjects(int parentSpObjectDatabaseId)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                var spObjects =
                    await SqlUtilities.OpenWithRetryAsync(connection,
                        c => c.QueryAsync<SpObjectNodeExtended>("[dbo].[GetChildrenForParent]",
                            new
                            {
                                spObjectDatabaseId = parentSpObjectDatabaseId
                            }, commandType: CommandType.StoredProcedure));

                return spObjects;
            }
        }

        /// <summary>
        /// Include loads ConnectedSiteCollections in the same query, so the mapper can read it
        /// before the context is disposed at the end of the using block.
        /// </summary>
        public async Task<SharePointObjectInfo> GetSharePointObjectByIdAsync(int? id, CancellationToken cancellationToken)
        {
            #region snippet

            using (var entities = new SSMEntities())
            {
                var sp = await entities.SharePointSiteObjects.Include(x => x.ConnectedSiteCollections)
                    .FirstOrDefaultAsync(x => x.ID == id, cancellationToken);

                return _mapper.Map<SharePointSiteObject, SharePointObjectInfo>(sp);
            }

            #endregion
        }

        /// <summary>
        /// Overload for many ids: each id becomes a FilterIDsType row, and the whole set is sent as
        /// one table parameter to GetSharePointObjectsById. An empty ids sequence is still sent, as
        /// an empty table.
        /// </summary>
        public async Task<List<SharePointObjectData>> GetSharePointObjectByIdAsync(IEnumerable<int> ids,
            CancellationToken cancellationToken)
        {
            IReadOnlyCollection<FilterIDsType> filterIDsTypes =
                ids.Select(x => new FilterIDsType(x)).ToList();

            var dt = filterIDsTypes.CopyToTable();

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return (await SqlUtilities.OpenWithRetryAsync(connection, x =>
                    x.QueryAsync<SharePointObjectData>(new CommandDefinition("[dbo].[GetSharePointObjectsById]", new
                        {
                            sharePointObjectIDs = dt
                        },
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)))).ToList();
            }
        }


        /// <summary>
        /// Looks objects up by site and SharePoint GUID pairs. Each tuple becomes one table row
        /// carrying ConnectedSiteId and SharePointObjectGuid, and all rows go to
        /// GetSharePointObjectsByGuid in one call.
        /// </summary>
        public async Task<List<SharePointObjectData>> GetSharePointObjectsByGuidAsync(
            IEnumerable<(int ConnectedSiteId, Guid SharePointObjectGuid)> objectIdentifiers, CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return (await SqlUtilities.OpenWithRetryAsync(connection, x =>
                    x.QueryAsync<SharePointObjectData>(new CommandDefinition("[dbo].[GetSharePointObjectsByGuid]", new
                        {
                            sharePointObjects = objectIdentifiers.Select(o => new
                            {
                                o.ConnectedSiteId, o.SharePointObjectGuid
                            }).CopyToTable()
                        },
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)))).ToList();
            }
        }

        /// <summary>
        /// Builds a slash-separated drill path from the nodes returned by
        /// GetPathFromSiteCollection, after reversing their order. Site collection nodes add no
        /// segment, a root web adds sites/{SiteID}, and any other node adds {prefix}/{escaped
        /// name}/{ID}. Example: a root web with SiteID 7 followed by a folder named A with ID 20
        /// gives sites/7/$folder/A/20.
        /// </summary>
        public async Task<string> GetSiteDrillPathFromSpObjectDatabaseIdAsync(int databaseId,
            CancellationToken cancellationToken)
        {
            var drillEntities = await GetPathFromSiteCollection(databaseId, cancellationToken);

            return string.Join("/", drillEntities.Reverse().Select(
                    (SharePointObjectNode parentObject) =>
                    {
                        if (parentObject.SharePointObjectTypeID is SharePointObjectTypeEnum.SiteCollection)
                        {
                            // Null segments are removed by the Where below, so a site collection
                            // leaves no empty part between slashes.
                            return null;
                        }
                        else if (parentObject.IsRootWeb)
                        {
                            return string.Format("sites/{0}",
                                parentObject.SiteID);
                        }
                        else
                        {
                            // % character is not supported and throws an error
                            var name = parentObject.Name.Replace('%', ' ');

                            // The name is URL-escaped after the % replacement. For a list named Q1
                            // 50% with ID 12, the name becomes Q1 50 with a trailing space, which
                            // escapes to Q1%2050%20 and gives $list/Q1%2050%20/12.
                            return string.Format("{0}/{1}/{2}",
                                getPrefix(parentObject.SharePointObjectTypeID), Uri.EscapeDataString(name),
                                parentObject.ID);
                        }
                    })
                .Where(path => !string.IsNullOrEmpty(path)));
        }

        /// <summary>
        /// Passes a fixed maxDepth of 64 and returns rows in the procedure's order, which
        /// GetSiteDrillPathFromSpObjectDatabaseIdAsync then reverses.
        /// </summary>
        public async Task<IEnumerable<SharePointObjectNode>> GetPathFromSiteCollection(
            int databaseID, CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection,
                    c => c.QueryAsync<SharePointObjectNode>(new CommandDefinition(
                        "[dbo].[GetPathFromSiteCollection]",
                        new {spObjectDatabaseId = databaseID, maxDepth = 64},
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// Returns the database id of the object with this GUID on the connected site, read as the
        /// procedure's scalar result.
        /// </summary>
        public async Task<int> GetSharePointObjectIDBySPGuidConnectedSiteIdAsync(int connectedSiteId,
            Guid spGuid)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                var sharePointObjectId = await SqlUtilities.OpenWithRetryAsync(connection,
                    c => c.ExecuteScalarAsync<int>("[dbo].[GetSharePointObjectIDBySPGuidConnectedSiteID]", new
                    {
                        connectedSiteID = connectedSiteId,
                        sPGuid = spGuid
                    }, commandType: CommandType.StoredProcedure));

                return sharePointObjectId;
            }
        }

        /// <summary>
        /// Maps an object type to its drill path prefix; List and any type not listed both yield
        /// $list.
        /// </summary>
        private string getPrefix(SharePointObjectTypeEnum objectType)
        {
            if (objectType == SharePointObjectTypeEnum.List)
            {
                return "$list";
            }
            else if (objectType == SharePointObjectTypeEnum.ListItem)
            {
                return "$listitem";
            }
            else if (objectType == SharePointObjectTypeEnum.Folder)
            {
                return "$folder";
            }
            else if (objectType == SharePointObjectTypeEnum.Site)
            {
                return "$subsite";
            }

            return "$list";
        }

        /// <summary>
        /// Builds a base tree node from a database row. A root web is always marked IsUnique, even
        /// when HasUniqueRoleAssignments is false. ListTemplateTypeID is cast to the nullable
        /// template enum without validation.
        /// </summary>
        public static BaseSpObjectTreeNode MapDatabaseDataToTreeNode(
            SpObjectNodeExtended databaseNode)
        {
            var treeNode = new BaseSpObjectTreeNode()
            {
                DatabaseId = databaseNode.ID,
                HasChildren = databaseNode.HasChildren,
                Name = databaseNode.Name,
                EntityType = EntityTypeEnum.SharePointObject,
                IsUnique = databaseNode.HasUniqueRoleAssignments || databaseNode.IsRootWeb,
                IsRootWeb = databaseNode.IsRootWeb,
                Url = databaseNode.Url,
                ListTemplateType = (SharePointListTemplateTypeEnum?)databaseNode.ListTemplateTypeID,
                SharePointObjectType = databaseNode.SharePointObjectTypeID,
            };

            return treeNode;
        }

        /// <summary>
        /// Takes the first value of the result set, so the count is 0 when the procedure returns no
        /// rows.
        /// </summary>
        public async Task<int> GetNumberOfObjectsWithUniquePermissionsOnSiteAsync(int connectedSiteId,
            CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                var result = await SqlUtilities.OpenWithRetryAsync(connection,
                    c => c.QueryAsync<int>(new CommandDefinition("[Reports].[UniquePermissionsOnSiteCount]",
                        new {connectedSiteId}, commandType: CommandType.StoredProcedure,
                        cancellationToken: cancellationToken)));

                return result.FirstOrDefault();
            }
        }

        /// <summary>
        /// As with the unique-permission count, an empty result set yields 0.
        /// </summary>
        public async Task<int> GetFileCountInStructureAsync(int spObjectId, CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                var result = await SqlUtilities.OpenWithRetryAsync(connection,
                    c => c.QueryAsync<int>(new CommandDefinition("[Reports].[CountFilesInStructure]",
                        new {spObjectId}, commandType: CommandType.StoredProcedure,
                        cancellationToken: cancellationToken)));

                return result.FirstOrDefault();
            }
        }

        /// <summary>
        /// An empty result set from GetFileCountForEntireSite yields 0.
        /// </summary>
        public async Task<int> GetFileCountForEntireSiteAsync(int siteId, CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                var result = await SqlUtilities.OpenWithRetryAsync(connection,
                    c => c.QueryAsync<int>(new CommandDefinition("[dbo].[GetFileCountForEntireSite]",
                        new { siteId }, commandType: CommandType.StoredProcedure,
                        cancellationToken: cancellationToken)));

                return result.FirstOrDefault();
            }
        }

        /// <summary>
        /// Matches on tenant and GUID together. FirstOrDefaultAsync yields 0 when nothing matches,
        /// and when several rows match, no ordering fixes which id is returned.
        /// </summary>
        public async Task<int> GetSharePointObjectDbId(int tenantId, Guid sharePointObjectGuid, CancellationToken cancellationToken)
        {
            using (var context = new SSMEntities())
            {
                var sharePointObjectDbId = await context.SharePointSiteObjects.Where(spo =>
                        spo.TenantID == tenantId &&
                        spo.SPGuid == sharePointObjectGuid)
                    .Select(spo => spo.ID)
                    .FirstOrDefaultAsync(cancellationToken);

                return sharePointObjectDbId;
            }
        }

        /// <summary>
        /// Synchronous check that sends the ids as a table-valued parameter together with the
        /// tenant, and returns the procedure's scalar as a bool.
        /// </summary>
        public bool AreSpObjectsFromTenant(IEnumerable<int> spObjectIds, int tenantId)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return SqlUtilities.OpenWithRetry(connection,
                    c => c.ExecuteScalar<bool>("[dbo].[AreSpObjectsFromTenant]",
                        new {spObjectIds = spObjectIds.CopyToTable().AsTableValuedParameter(), tenantId},
                        commandType: CommandType.StoredProcedure));
            }
        }

        /// <summary>
        /// Returns member names keyed by the SiteId of each SiteMember row the Analytics procedure
        /// returns. A null or empty id list returns an empty dictionary without a query.
        /// </summary>
        public async Task<Dictionary<int, List<string>>> GetUsersWithAccessToSharePointObject(int tenantId,
            IEnumerable<int> objectIds,
            CancellationToken cancellationToken)
        {
            if (objectIds.IsNullOrEmpty())
            {
                return new Dictionary<int, List<string>>();
            }

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                var usersWithAccessToSharePointObject = await
                    SqlUtilities.OpenWithRetryAsync(connection,
                        c => c.QueryAsync<SiteMember>(new CommandDefinition(
                            "[Analytics].[GetUsersWithAccessToSharePointObject]",
                            new
                            {
                                tenantId, ids = objectIds.CopyToTable().AsTableValuedParameter()
                            }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));

                // Only SiteId values present in the rows become keys, and repeated member names
                // under one key are kept as they come.
                var usernamesGroupedById = usersWithAccessToSharePointObject.GroupBy(x => x.SiteId)
                    .ToDictionary(x => x.Key, x => x.Select(y => y.MemberName).ToList());

                return usernamesGroupedById;
            }
        }
    }
}
