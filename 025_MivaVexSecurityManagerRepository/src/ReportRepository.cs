/*
 * Reads report data for a tenant from two sources: filter JSON stored by hash, through the Entity
 * Framework context SSMEntities, and sharing links, orphaned users, groups and sites, link counts
 * and flattened group membership, through Dapper calls to stored procedures. Each method creates
 * its own context or connection inside a using block and disposes it before returning, so calls
 * share no state and need no set order. The Dapper methods wrap each ID in a FilterIDsType row,
 * copy the rows to table-valued parameters, and run the procedure through
 * SqlUtilities.OpenWithRetryAsync with the caller's cancellation token. Each method that returns a
 * collection, and the multi-site count, returns an empty result or zero without touching the
 * database when its input holds nothing.
 */
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using Dapper;
using System.Data;
using MivaVex.SecurityManager.Base.TableTypes;
using System.Data.SqlClient;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.DataLayer;
using System.Data.Entity;
using MivaVex.Standard.Reflection;
using System.Threading.Tasks;
using System.Threading;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Cleanup;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;

namespace MivaVex.SecurityManager.Repository
{
    /// <summary>
    /// Holds no fields, so one instance can serve any number of calls; every method builds and
    /// releases its own context or connection.
    /// </summary>
    public class ReportRepository : IReportRepository
    {
        /// <summary>
        /// Looks the hash up as the primary key of Filters; a fresh context tracks nothing yet, so
        /// FindAsync always goes to the database here.
        /// </summary>
        public async Task<bool> FilterHashExists(string filterHashValue)
        {
            using (var context = new SSMEntities())
            {
                var filter = await context.Filters.FindAsync(filterHashValue);

                return filter != null;
            }
        }

        /// <summary>
        /// Returns the stored JSON for the hash, or null when no filter row has that key, so
        /// callers cannot tell "missing" from a stored null JSON value.
        /// </summary>
        public async Task<string> GetFilterValuesByHash(string filterHashValue)
        {
            using (var context = new SSMEntities())
            {
                var filter = await context.Filters.FindAsync(filterHashValue);

                return filter?.FilterJson;
            }
        }
        
        /// <summary>
        /// Inserts the filter only when its hash is not stored yet. When a row with that hash
        /// already exists, nothing is written, even if filterJson differs from the stored JSON, and
        /// SaveChangesAsync is not called.
        /// </summary>
        public async Task EnsureFiltersHashValue(string filterHashValue, string filterJson)
        {
            using (var context = new SSMEntities())
            {
                var filter = await context.Filters.FindAsync(filterHashValue);

                if (filter == null)
                {
                    context.Filters.Add(new Filter
                    {
                        FilterHash = filterHashValue,
                        FilterJson = filterJson
                    });

                    // Saving happens only inside the branch, so a lookup that finds the row causes
                    // no write.
                    await context.SaveChangesAsync();
                }
            }
        }
        
        /// <summary>
        /// Returns the items under the given root objects that carry links of one fixed set of four
        /// link types, by calling the same procedure as GetSharingAccessLinksForDescendants with a
        /// narrower type list.
        /// </summary>
        public async Task<IEnumerable<SharingLinksData>> GetAnonymousAccessLinksForDescendants(
            int tenantId,
            IList<int> rootObjectsIds,
            CancellationToken cancellationToken)
        {
            // An empty root list ends the call here, so the procedure is never run with an empty
            // root table.
            if (!rootObjectsIds.Any())
            {
                return new List<SharingLinksData>();
            }

            // Each root ID becomes one FilterIDsType row; for roots [10, 20] the table parameter
            // holds two rows.
            var rootObjectFilterIDs = rootObjectsIds.Select(rootObjectsId =>
                new FilterIDsType(rootObjectsId)).ToList();

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                // The connection is handed unopened to OpenWithRetryAsync together with the query
                // delegate, and the delegate's result is what comes back here.
                var result = await SqlUtilities.OpenWithRetryAsync(connection,
                    c => c.QueryAsync<SharingLinksData>(new CommandDefinition(
                        "[Reports].[GetItemsWithSharingLinks]",
                        new
                        {
                            rootObjectIDs = rootObjectFilterIDs.CopyToTable(),
                            linkTypes = new[]
                                {5, 4, 8, 7}
                                .CopyToTable(),
                            tenantId
                        },
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));

                return result;
            }
        }

        /// <summary>
        /// Same query as GetAnonymousAccessLinksForDescendants, but the caller may choose the link
        /// types; leaving linkTypes null selects a default set of seven values.
        /// </summary>
        public async Task<IEnumerable<SharingLinksData>> GetSharingAccessLinksForDescendants(
            int tenantId,
            List<int> rootObjectsIds,
            CancellationToken cancellationToken, List<int> linkTypes = null)
        {
            if (!rootObjectsIds.Any())
            {
                return new List<SharingLinksData>();
            }

            var rootObjectFilterIDs = rootObjectsIds.Select(rootObjectsId =>
                new FilterIDsType(rootObjectsId)).ToList();

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                var result = await SqlUtilities.OpenWithRetryAsync(connection,
                    c => c.QueryAsync<SharingLinksData>(new CommandDefinition(
                        "[Reports].[GetItemsWithSharingLinks]",
                        new
                        {
                            rootObjectIDs = rootObjectFilterIDs.CopyToTable(),
                            linkTypes = linkTypes == null ? new[]
                                {
                                    5, 4, 3, 2,
                                    6, 8, 7
                                }.CopyToTable() :
                                linkTypes.CopyToTable(),
                            tenantId
                        },
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));

                return result;
            }
        }

        /// <summary>
        /// Works like GetSharingAccessLinksForDescendants but scopes the search by connected site
        /// IDs and calls the OnSites procedure, whose table parameter is named connectedSites.
        /// </summary>
        public async Task<IEnumerable<SharingLinksData>> GetSharingAccessLinksOnSites(
            int tenantId,
            List<int> connectedSiteIds,
            CancellationToken cancellationToken, List<int> linkTypes = null)
        {
            // Without sites there is nothing to search, so an empty list is returned without
            // opening a connection.
            if (!connectedSiteIds.Any())
            {
                return new List<SharingLinksData>();
            }

            var connectedSiteIDsFilterIDs = connectedSiteIds.Select(rootObjectsId =>
                new FilterIDsType(rootObjectsId)).ToList();

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                var result = await SqlUtilities.OpenWithRetryAsync(connection,
                    c => c.QueryAsync<SharingLinksData>(new CommandDefinition(
                        "[Reports].[GetItemsWithSharingLinksOnSites]",
                        new
                        {
                            connectedSites = connectedSiteIDsFilterIDs.CopyToTable(),
                            linkTypes = linkTypes == null ? new[]
                                {
                                    5, 4, 3, 2,
                                    6, 8, 7
                                }.CopyToTable() :
                                linkTypes.CopyToTable(),
                            tenantId
                        },
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));

                return result;
            }
        }

        /// <summary>
        /// Counts the anonymous links across the given sites by fetching every matching row and
        /// counting the rows in memory; the procedure returns rows, not a total.
        /// </summary>
        public async Task<int> GetNumberOfAnonymousLinksOnSitesAsync(int tenantId, List<int> connectedSiteIds,
            CancellationToken cancellationToken)
        {
            // An empty site list gives 0 directly.
            if (!connectedSiteIds.Any())
            {
                return 0;
            }

            var connectedSiteIDsFilterIDs = connectedSiteIds.Select(rootObjectsId =>
                new FilterIDsType(rootObjectsId)).ToList();

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                var result = await SqlUtilities.OpenWithRetryAsync(connection,
                    c => c.QueryAsync<SharingLinksData>(new CommandDefinition(
                        "[Reports].[GetItemsWithSharingLinksOnSites]",
                        new
                        {
                            connectedSites = connectedSiteIDsFilterIDs.CopyToTable(),
                            linkTypes = new[]
                                {
                                    5, 4,
                                    8, 7
                                }.CopyToTable(),
                            tenantId
                        },
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));

                // The count is the number of returned rows; three link rows give 3.
                return result.Count();
            }
        }

        /// <summary>
        /// Returns users that the procedure reports as orphaned within the resources the
        /// permissions object covers.
        /// </summary>
        public async Task<IEnumerable<OrphanedUserData>> GetOrphanedUsers(int tenantId,
            PointUserSitePermissions sitePermissions, CancellationToken cancellationToken)
        {
            // When the permissions cover nothing, the query would have no resources to scan, so an
            // empty list is returned at once.
            if (!sitePermissions.HasAnyPermission)
            {
                return new List<OrphanedUserData>();
            }
            
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                var result = await SqlUtilities.OpenWithRetryAsync(connection,
                    c => c.QueryAsync<OrphanedUserData>(new CommandDefinition(
                        "[Reports].[OrphanedUsers]",
                        new
                        {
                            unifiedResourceIDs = sitePermissions.CopyToTable().AsTableValuedParameter(),
                            tenantId

                        },
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));

                return result;
            }
        }

        /// <summary>
        /// Same pattern as GetOrphanedUsers, but for groups, with the group permissions sent as
        /// unifiedGroupsIDs.
        /// </summary>
        public async Task<IEnumerable<OrphanedGroupData>> GetOrphanedGroups(int tenantId,
            PointUserGroupPermissions groupPermissions, CancellationToken cancellationToken)
        {
            if (!groupPermissions.HasAnyPermission)
            {
                return new List<OrphanedGroupData>();
            }
            // The table is built before the connection is created, so a failure while copying
            // permissions happens before any connection is opened.
            var unifiedGroupsIds = groupPermissions.CopyToTable();
            
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                var result = await SqlUtilities.OpenWithRetryAsync(connection,
                    c => c.QueryAsync<OrphanedGroupData>(new CommandDefinition(
                        "[Reports].[OrphanedGroups]",
                        new
                        {
                            unifiedGroupsIDs = unifiedGroupsIds.AsTableValuedParameter(),
                            tenantId

                        },
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));

                return result;
            }
        }

		/// <summary>
		/// Same pattern as GetOrphanedUsers, using the site permissions to find orphaned sites
		/// through the OrphanedSites procedure.
		/// </summary>
		public async Task<IEnumerable<OrphanedSiteData>> GetOrphanedSites(int tenantId,
            PointUserSitePermissions sitePermissions, CancellationToken cancellationToken)
        {
	        if (!sitePermissions.HasAnyPermission)
	        {
		        return new List<OrphanedSiteData>();
	        }

	        using (var connection = SqlUtilities.PointSqlConnection())
	        {
		        var result = await SqlUtilities.OpenWithRetryAsync(connection,
			        c => c.QueryAsync<OrphanedSiteData>(new CommandDefinition(
				        "[Reports].[OrphanedSites]",
				        new
				        {
					        unifiedResourceIDs = sitePermissions.CopyToTable().AsTableValuedParameter(),
					        tenantId
				        },
				        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));

		        return result;
	        }
        }

        /// <summary>
        /// Counts anonymous links on one connected site by reading the single integer the procedure
        /// returns.
        /// </summary>
        public async Task<int> GetNumberOfAnonymousLinksOnSiteAsync(int connectedSiteId,
            CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                var result = await SqlUtilities.OpenWithRetryAsync(connection,
                    c => c.QueryAsync<int>(new CommandDefinition(
                        "[Reports].[AnonymousLinksOnSiteCount]",
                        new
                        {
                            connectedSiteId
                        },
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));

                // FirstOrDefault gives 0 when the procedure returns no row, so "no result" and
                // "zero links" look the same to the caller.
                return result.FirstOrDefault();
            }
        }

        /// <summary>
        /// Counts anonymous links across the whole tenant; ExecuteScalarAsync reads the first
        /// column of the first row.
        /// </summary>
        public async Task<int> GetNumberOfAnonymousLinksOnTenant(int tenantId,
            CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                var result = await SqlUtilities.OpenWithRetryAsync(connection,
                    c => c.ExecuteScalarAsync<int>(new CommandDefinition(
                        "[Reports].[AnonymousLinksOnTenantCount]",
                        new
                        {
                            tenantId
                        },
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));

                return result;
            }
        }

        /// <summary>
        /// Returns group memberships flattened through nested groups for the tenant database,
        /// optionally narrowed to given users; maxDepth, 32 unless set, is passed on to the
        /// procedure.
        /// </summary>
        public async Task<List<GroupPermissionAssignments>> GetFlattenedGroupMembersBasicInfo(
            int tenantDatabaseId,
            FilterValue<int> groupPrincipalIDs,
            FilterValue<int> userPrincipalIDs,
            bool filterOnlyUserPermissions,
            CancellationToken cancellationToken,
            int maxDepth = 32)
        {
            // With no group IDs at all there is nothing to inspect, so the list comes back empty
            // before any ID tables are built.
            if (!groupPrincipalIDs.Any())
            {
                return new List<GroupPermissionAssignments>();
            }

            var userPrincipalFilterIDs = new List<FilterIDsType>();

            // When every user is selected, the user table stays empty and the procedure receives
            // no user IDs; only a partial selection fills it.
            if (!userPrincipalIDs.IsAllSelected)
            {
                foreach (var userPrincipalID in userPrincipalIDs)
                {
                    userPrincipalFilterIDs.Add(new FilterIDsType(userPrincipalID));
                }
            }

            var groupPrincipalIFilterIds = new List<FilterIDsType>();

            // The group table follows the same rule: all selected leaves it empty, otherwise each
            // chosen group ID becomes one row, so groups [3, 7] give two rows.
            if (!groupPrincipalIDs.IsAllSelected)
            {
                foreach (var groupPrincipalID in groupPrincipalIDs)
                {
                    groupPrincipalIFilterIds.Add(new FilterIDsType(groupPrincipalID));
                }
            }

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                var collection = await SqlUtilities.OpenWithRetryAsync(connection,
                    c => c.QueryAsync<GroupPermissionAssignments>(new CommandDefinition(
                        "[dbo].[GetFlattenedGroupMembersBasicInfo]",
                        new {
                            groupsToInspect = groupPrincipalIFilterIds.CopyToTable(), 
                            tenantDatabaseId,
                            usersToFilterBy = userPrincipalFilterIDs.CopyToTable(),
                            filterOnlyUserPermissions,
                            maxDepth
                        },
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));

                // The lazily typed result is copied into a List so the method can return the
                // declared List type.
                return collection.ToList();
            }
        }

        /// <summary>
        /// Same as GetFlattenedGroupMembersBasicInfo, including the empty-input guard and the
        /// all-selected handling, but it calls the owners procedure instead of the members one.
        /// </summary>
        public async Task<List<GroupPermissionAssignments>> GetFlattenedGroupOwnersBasicInfo(
            int tenantDatabaseId,
            FilterValue<int> groupPrincipalIDs,
            FilterValue<int> userPrincipalIDs,
            bool filterOnlyUserPermissions,
            CancellationToken cancellationToken,
            int maxDepth = 32)
        {
            // No groups means no owners to find, so an empty list is returned.
            if (!groupPrincipalIDs.Any())
            {
                return new List<GroupPermissionAssignments>();
            }

            var userPrincipalFilterIDs = new List<FilterIDsType>();

            // As with members, a full user selection sends an empty user table, and a partial one
            // sends one row per user ID.
            if (!userPrincipalIDs.IsAllSelected)
            {
                foreach (var userPrincipalID in userPrincipalIDs)
                {
                    userPrincipalFilterIDs.Add(new FilterIDsType(userPrincipalID));
                }
            }

            var groupPrincipalIFilterIds = new List<FilterIDsType>();

            // A full group selection likewise leaves the group table empty.
            if (!groupPrincipalIDs.IsAllSelected)
            {
                foreach (var groupPrincipalID in groupPrincipalIDs)
                {
                    groupPrincipalIFilterIds.Add(new FilterIDsType(groupPrincipalID));
                }
            }

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                var collection = await SqlUtilities.OpenWithRetryAsync(connection,
                    c => c.QueryAsync<GroupPermissionAssignments>(new CommandDefinition(
                        "[dbo].[GetFlattenedGroupOwnersBasicInfo]",
                        new
                        {
                            groupsToInspect = groupPrincipalIFilterIds.CopyToTable(),
                            tenantDatabaseId,
                            usersToFilterBy = userPrincipalFilterIDs.CopyToTable(),
                            filterOnlyUserPermissions,
                            maxDepth
                        },
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));

                // The result is copied into a List to match the declared return type.
                return collection.ToList();
            }
        }
    }
}
