/*
 * Reads and updates unified group, team and channel records, mixing Dapper calls to stored
 * procedures over a retrying SQL connection with Entity Framework queries through SSMEntities.
 * Permission-filtered reads return an empty list without touching the database when the caller has
 * no permission; otherwise the permissions are copied into a table-valued parameter so the stored
 * procedure does the filtering. Several methods build on others: the list and team methods reuse
 * the tenant query, the single connected-site lookups wrap the batch one, and the people-picker
 * method maps and sorts the owner query. Every database access opens and disposes its own
 * connection or context, and the only shared state is the injected mapper.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Dapper;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.Standard.Reflection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Repository
{
    /// <summary>
    /// Holds no connection or context between calls, so an instance can serve several calls one
    /// after another.
    /// </summary>
    public class UnifiedGroupsRepository : IUnifiedGroupsRepository
    {
        #region PRIVATE PROPERTIES

        /// <summary>
        /// The mapper is used both for in-memory Map calls and, through its ConfigurationProvider,
        /// for ProjectTo, so its configuration must cover the data-layer entity to DTO maps used
        /// below.
        /// </summary>
        private readonly IMapper _mapper;

        #endregion

        #region ClASS CONSTRUCTOR

        public UnifiedGroupsRepository(IMapper mapper)
        {
            _mapper = mapper;
        }

        #endregion

        #region PUBLIC MEMBERS

        /// <summary>
        /// When HasAnyPermission is false, this returns an empty list without opening a connection.
        /// Otherwise the permissions are sent as a table-valued parameter, and the token reaches
        /// the query through CommandDefinition.
        /// </summary>
        public async Task<List<UnifiedGroupData>> GetUnifiedGroupsByTenantIdAsync(int tenantId,
            PointUserGroupPermissions groupPermissions,
            CancellationToken cancellationToken)
        {
            if (!groupPermissions.HasAnyPermission)
            {
                return new List<UnifiedGroupData>();
            }

            // The query runs inside the callback given to OpenWithRetryAsync, so it executes on
            // the connection that the helper opened.
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return (await connection.OpenWithRetryAsync(async c =>
                    await c.QueryAsync<UnifiedGroupData>(new CommandDefinition("[dbo].[GetUnifiedGroupsForTenant]", new
                    {
                        TenantId = tenantId,
                        FilterParams = groupPermissions.CopyToTable().AsTableValuedParameter()
                    }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)))).ToList();
            }
        }

        /// <summary>
        /// Any() and the later Select both enumerate groupGuids, so a lazily built sequence is
        /// evaluated twice. An empty sequence short-circuits to an empty list.
        /// </summary>
        public async Task<List<UnifiedGroupData>> GetUnifiedGroupByGroupIdsAsync(int tenantId,
            IEnumerable<Guid> groupGuids)
        {
            if (!groupGuids.Any())
            {
                return new List<UnifiedGroupData>();
            }

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                // Each GUID is wrapped in an object with a single ID property before CopyToTable,
                // so the table passed to the procedure has one ID column per row. No cancellation
                // token is passed to this query.
                return (await connection.OpenWithRetryAsync(async c =>
                    await c.QueryAsync<UnifiedGroupData>("[dbo].[GetUnifiedGroupsByGroupIds]", new
                    {
                        TenantId = tenantId,
                        FilterParams = groupGuids.Select(x => new { ID = x }).CopyToTable()
                    }, commandType: CommandType.StoredProcedure))).ToList();
            }
        }

        /// <summary>
        /// Works like the GUID lookup above, but with string team identifiers and the token passed
        /// through CommandDefinition. An empty input returns an empty list without a query.
        /// </summary>
        public async Task<List<UnifiedGroupData>> GetTeamsByAuditTeamGuids(int tenantId,
            IEnumerable<string> auditTeamGuids, CancellationToken cancellationToken)
        {
            if (!auditTeamGuids.Any())
            {
                return new List<UnifiedGroupData>();
            }

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return (await connection.OpenWithRetryAsync(async c =>
                    await c.QueryAsync<UnifiedGroupData>(new CommandDefinition("[dbo].[GetTeamsByAuditTeamGuids]",
                        new
                        {
                            TenantId = tenantId,
                            TeamGuids = auditTeamGuids.Select(x => new { ID = x }).CopyToTable()
                        }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)))).ToList();
            }
        }

        public async Task<IEnumerable<GroupListInfo>> GetGroupsForListAsync(int tenantId, IPointSecurityContext pointSecurityContext)
        {
            // The permitted groups come from the permission-filtered query; their crawl state is
            // read from each group's connected site.
            var groups = await GetUnifiedGroupsByTenantIdAsync(tenantId, pointSecurityContext.GetGroupPermissions(tenantId), CancellationToken.None);
            // Only groups with a connected site contribute IDs. Groups without one are still
            // returned below, but with empty crawl fields.
            var siteIds = groups.Where(g => g.ConnectedSiteCollectionID.HasValue).Select(g => g.ConnectedSiteCollectionID.Value).ToList();
            using (var context = new DataLayer.SSMEntities())
            {
                // All needed sites are loaded in one query, because Contains on the in-memory list
                // becomes an IN filter, and they are keyed by ID so that each group lookup below
                // is a dictionary hit rather than another query.
                var sites = await context.ConnectedSiteCollections.Where(s => siteIds.Contains(s.ID)).ToDictionaryAsync(s => s.ID);
                // ToList forces the projection while the context is still open, so the returned
                // list doesn't depend on the disposed context.
                return groups.Select(g =>
                {
                    // A group without a site looks up key 0, which isn't in the dictionary unless
                    // some group had site ID 0. TryGetValue then leaves site null, so StatusReason
                    // and the crawl times become null and LastCrawlStatus falls back to enum value
                    // 0.
                    sites.TryGetValue(g.ConnectedSiteCollectionID ?? 0, out var site);
                    // A null SyncStatus maps to LoadingStateEnum value 0, and a missing site ID
                    // gives ReferenceConnectedSiteId 0. IsTeam comes from the group's SiteType.
                    return new GroupListInfo
                    {
                        Id = g.ID,
                        Type = SiteTypeEnum.Group,
                        Title = g.Title,
                        SiteUrl = g.ConnectedSiteCollectionUrl,
                        Guid = g.GroupObjectID,
                        LoadingState = (LoadingStateEnum)(g.SyncStatus ?? 0),
                        State = g.State,
                        LastRefreshTime = g.LastRefresh,
                        ReferenceConnectedSiteId = g.ConnectedSiteCollectionID ?? 0,
                        AdditionalData = new GroupListAdditionalData { IsTeam = g.SiteType.IsTeam() },
                        StatusReason = site?.StatusReason,
                        LastCrawlDatetime = site?.LastSyncExecutedOn,
                        LastSuccessfulSyncExecutedOn = site?.LastSuccessfulSyncExecutedOn,
                        LastCrawlStatus = (LastCrawlStatusEnum)(site?.LastCrawlStatus ?? 0),
                        LastCrawlDuration = site?.LastCrawlDurationSeconds
                    };
                }).ToList();
            }
        }

        /// <summary>
        /// Returns the first row the procedure yields, or null when it yields none.
        /// </summary>
        public async Task<UnifiedGroupData> GetUnifiedGroupByIdAsync(int groupId, CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return (await connection.OpenWithRetryAsync(async x =>
                    await x.QueryAsync<UnifiedGroupData>(new CommandDefinition("[dbo].[GetUnifiedGroup]", new
                    {
                        GroupID = groupId
                    }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)))).FirstOrDefault();
            }
        }

        /// <summary>
        /// Has no empty-input guard, so an empty sequence still runs the procedure with an empty
        /// table parameter. The Dapper result is returned as is, without ToList.
        /// </summary>
        public async Task<IEnumerable<UnifiedGroupData>>
            GetUnifiedGroupByConnectedSiteIdAsync(IEnumerable<int> connectedSiteId)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetryAsync(async x =>
                    await x.QueryAsync<UnifiedGroupData>("[dbo].[GetUnifiedGroupsFromConnectedSiteIds]", new
                    {
                        ConnectedSiteIDs = connectedSiteId.CopyToTable().AsTableValuedParameter()
                    }, commandType: CommandType.StoredProcedure));
            }
        }

        /// <summary>
        /// Blocks the calling thread on the async version through Result. Failures therefore
        /// surface wrapped in an AggregateException rather than as the original exception.
        /// </summary>
        public IEnumerable<UnifiedGroupData> GetUnifiedGroupByConnectedSiteId(IEnumerable<int> connectedSiteId)
        {
            return GetUnifiedGroupByConnectedSiteIdAsync(connectedSiteId).Result;
        }

        /// <summary>
        /// Wraps the single ID in a one-element list to reuse the batch procedure, then takes the
        /// first row, or null when no group is connected to that site.
        /// </summary>
        public async Task<UnifiedGroupData> GetUnifiedGroupByConnectedSiteIdAsync(int connectedScDbId)
        {
            return (await GetUnifiedGroupByConnectedSiteIdAsync(new List<int> { connectedScDbId }))
                .FirstOrDefault();
        }

        /// <summary>
        /// Returns null when no connected group points at this site. If several do, FirstOrDefault
        /// without ordering gives no defined choice.
        /// </summary>
        public int? GetUnifiedGroupIdByConnectedSiteId(int connectedScDbId)
        {
            using (var context = new DataLayer.SSMEntities())
            {
                return context.ConnectedUnifiedGroups.FirstOrDefault(x => x.ConnectedSiteCollectionID == connectedScDbId)
                    ?.ID;
            }
        }

        /// <summary>
        /// Same lookup as the method above, but returns the group's object GUID instead of its
        /// database ID.
        /// </summary>
        public Guid? GetUnifiedGroupObjectIdByConnectedSiteId(int connectedScDbId)
        {
            using (var context = new DataLayer.SSMEntities())
            {
                return context.ConnectedUnifiedGroups.FirstOrDefault(x => x.ConnectedSiteCollectionID == connectedScDbId)
                    ?.GroupObjectID;
            }
        }

        /// <summary>
        /// Shares the no-permission short-circuit and the permissions table parameter with the
        /// tenant group query, but returns membership rows.
        /// </summary>
        public async Task<IEnumerable<UnifiedGroupMembershipInfo>> GetUnifiedGroupMembershipsAsync(int tenantId,
            PointUserGroupPermissions groupPermissions,
            CancellationToken cancellationToken)
        {
            if (!groupPermissions.HasAnyPermission)
            {
                return new List<UnifiedGroupMembershipInfo>();
            }

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return (await connection.OpenWithRetryAsync(async c => await c.QueryAsync<UnifiedGroupMembershipInfo>(new CommandDefinition("[dbo].[GetUnifiedGroupMemberships]", new
                {
                    TenantId = tenantId,
                    FilterParams = groupPermissions.CopyToTable().AsTableValuedParameter()
                }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken))));
            }
        }

        /// <summary>
        /// The parameter object is built before the connection opens and is handed to a procedure
        /// in the Reports schema. The token is not passed to this query.
        /// </summary>
        public async Task<IEnumerable<UnifiedGroupOverviewData>> GetUnifiedGroupsOverviewData(int tenantId,
            PointUserGroupPermissions groupPermissions,
            CancellationToken cancellationToken)
        {
            if (!groupPermissions.HasAnyPermission)
            {
                return new List<UnifiedGroupOverviewData>();
            }

            var filterParams = new
            {
                TenantId = tenantId,
                FilterParams = groupPermissions.CopyToTable().AsTableValuedParameter()
            };

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return (await connection.OpenWithRetryAsync(async c => await c.QueryAsync<UnifiedGroupOverviewData>(
                    "[Reports].[GroupsOverview]", filterParams,
                    commandType: CommandType.StoredProcedure)));
            }
        }

        /// <summary>
        /// Opens the connection explicitly before ExecuteAsync, because this call takes no retry
        /// callback. Pairs the principal ID of the group's members group with the database ID of
        /// the principal being removed.
        /// </summary>
        public async Task RemoveGroupMembership(int membersGroupPrincipalId, int principalDatabaseId)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await connection.OpenWithRetryAsync();

                await connection.ExecuteAsync("[dbo].[RemoveGroupMembership]", new
                {
                    MembersGroupPrincipalID = membersGroupPrincipalId,
                    PrincipalDatabaseID = principalDatabaseId
                }, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Mirrors RemoveGroupMembership but targets the owners group principal.
        /// </summary>
        public async Task RemoveGroupOwnership(int ownersGroupPrincipalId, int principalDatabaseId)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await connection.OpenWithRetryAsync();

                await connection.ExecuteAsync("[dbo].[RemoveGroupOwnership]", new
                {
                    OwnersGroupPrincipalID = ownersGroupPrincipalId,
                    PrincipalDatabaseID = principalDatabaseId
                }, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Adds ownership through the same parameter pair as RemoveGroupOwnership. Whether a
        /// duplicate add is rejected is left to the procedure.
        /// </summary>
        public async Task AddGroupOwner(int ownersGroupPrincipalId, int principalDatabaseId)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await connection.OpenWithRetryAsync();

                await connection.ExecuteAsync("[dbo].[AddGroupOwnership]", new
                {
                    OwnersGroupPrincipalID = ownersGroupPrincipalId,
                    PrincipalDatabaseID = principalDatabaseId
                }, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Adds membership with the members-group principal ID and principal database ID, the same
        /// shape as RemoveGroupMembership.
        /// </summary>
        public async Task AddGroupMember(int membersGroupPrincipalId, int principalDatabaseId)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await connection.OpenWithRetryAsync();

                await connection.ExecuteAsync("[dbo].[AddGroupMembership]", new
                {
                    MembersGroupPrincipalID = membersGroupPrincipalId,
                    PrincipalDatabaseID = principalDatabaseId
                }, commandType: CommandType.StoredProcedure);
            }
        }
        
        /// <summary>
        /// Equals in the EF predicate becomes an SQL equality on AuditTeamGuid. Returns null when
        /// no group matches, and otherwise maps the first match.
        /// </summary>
        public async Task<UnifiedGroupData> GetUnifiedGroupByIdTeamGuid(string teamGuid)
        {
            using (var context = new DataLayer.SSMEntities())
            {
                var data = await context.ConnectedUnifiedGroups
                    .FirstOrDefaultAsync(c => c.AuditTeamGuid.Equals(teamGuid));
                if (data != null)
                {
                    return _mapper.Map<UnifiedGroupData>(data);
                }
                return null;
            }
        }

        /// <summary>
        /// Filters teams in memory after running the full permission-filtered tenant query. No
        /// permission therefore yields an empty list, because the inner call short-circuits.
        /// </summary>
        public async Task<List<UnifiedGroupData>> GetTeamsByTenantIdAsync(int tenantId,
            PointUserGroupPermissions groupPermissions,
            CancellationToken cancellationToken)
        {
            var groups = await GetUnifiedGroupsByTenantIdAsync(tenantId, groupPermissions, cancellationToken);
            return groups.Where(g => g.SiteType.IsTeam()).ToList();
        }

        /// <summary>
        /// Takes no tenant ID, so the permissions table alone decides which owners the procedure
        /// returns.
        /// </summary>
        public async Task<IEnumerable<UnifiedGroupOwnerDTO>> GetGroupOwner(PointUserGroupPermissions groupPermissions,
            CancellationToken cancellationToken)
        {
            if (!groupPermissions.HasAnyPermission)
            {
                return new List<UnifiedGroupOwnerDTO>();
            }

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return (await connection.OpenWithRetryAsync(async c => await c.QueryAsync<UnifiedGroupOwnerDTO>(
                    new CommandDefinition("[dbo].[GetUnifiedGroupOwners]", new
                    {
                        FilterParams = groupPermissions.CopyToTable().AsTableValuedParameter()
                    }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken))));
            }
        }

        /// <summary>
        /// Maps the owner rows to people-picker DTOs and orders them by DisplayName ascending.
        /// OrderBy is deferred, so the sort runs when the caller enumerates the result.
        /// </summary>
        public async Task<IEnumerable<PeoplePickerPrincipalDTO>> GetPeoplePickerMappedGroupOwners(
            PointUserGroupPermissions groupPermissions, CancellationToken cancellationToken)
        {
            var privacyOwners = await GetGroupOwner(groupPermissions, cancellationToken);
            return _mapper.Map<IEnumerable<UnifiedGroupOwnerDTO>, IEnumerable<PeoplePickerPrincipalDTO>>(privacyOwners)
                .OrderBy(x => x.DisplayName);
        }

        /// <summary>
        /// ProjectTo turns the mapping into the SQL select, so only the columns TeamChannelData
        /// needs are read. Returns every channel linked to the given group ID.
        /// </summary>
        public async Task<List<TeamChannelData>> GetTeamChannelDataByGroupIdAsync(int groupId,
            CancellationToken cancellationToken)
        {
            using (var context = new DataLayer.SSMEntities())
            {
                return await context.MicrosoftTeamsChannels
                    .Include(ch => ch.ConnectedSiteCollection)
                    .Where(ch => ch.ConnectedUnifiedGroupID == groupId)
                    .ProjectTo<TeamChannelData>(_mapper.ConfigurationProvider).ToListAsync(cancellationToken);
            }
        }

        /// <summary>
        /// Contains over channelIds becomes an IN filter on ChannelObjectID, so an empty input
        /// yields an empty list.
        /// </summary>
        public async Task<List<TeamChannelData>> GetTeamChannelDataByChannelIdsAsync(IEnumerable<string> channelIds,
            CancellationToken cancellationToken)
        {
            using (var context = new DataLayer.SSMEntities())
            {
                return await context.MicrosoftTeamsChannels
                    .Where(ch => channelIds.Contains(ch.ChannelObjectID))
                    .ProjectTo<TeamChannelData>(_mapper.ConfigurationProvider).ToListAsync(cancellationToken);
            }
        }

        /// <summary>
        /// siteState defaults to Active and goes to the procedure as SiteState next to the tenant
        /// and permissions table. No permission returns an empty list before any query.
        /// </summary>
        public async Task<List<TeamChannelData>> GetTeamPrivateChannelDataAsync(int tenantId,
            PointUserGroupPermissions groupPermissions,
            CancellationToken cancellationToken, SiteStateEnum siteState = SiteStateEnum.Active)
        {
            if (!groupPermissions.HasAnyPermission)
            {
                return new List<TeamChannelData>();
            }

            var filterParams = new
            {
                TenantId = tenantId,
                FilterParams = groupPermissions.CopyToTable().AsTableValuedParameter(),
                SiteState = siteState
            };

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return (await connection.OpenWithRetryAsync(async c => await c.QueryAsync<TeamChannelData>(
                    new CommandDefinition("[dbo].[GetTeamPrivateChannelData]", filterParams,
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken))))
                    .ToList();
            }
        }

        /// <summary>
        /// The dictionary is keyed by ConnectedUnifiedGroupID. If the procedure returned two rows
        /// for one group, ToDictionary would throw ArgumentException.
        /// </summary>
        public async Task<Dictionary<int, TeamChannelCount>> GetTeamChannelCountLookup(CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return (await connection.OpenWithRetryAsync(async c => await c.QueryAsync<TeamChannelCount>(
                    new CommandDefinition("[dbo].[GetTeamChannelCount]",
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken))))
                    .ToDictionary(d => d.ConnectedUnifiedGroupID);
            }
        }

        /// <summary>
        /// Returns false when no channel row has this primary key. Otherwise it sets FolderSpID and
        /// returns true only after SaveChangesAsync completes.
        /// </summary>
        public async Task<bool> SaveChannelFolder(int channelDbId, Guid folderSpId)
        {
            using (var context = new DataLayer.SSMEntities())
            {
                var channelTable = await context.MicrosoftTeamsChannels.FindAsync(channelDbId);
                if (channelTable == null) return false;
                channelTable.FolderSpID = folderSpId;
                await context.SaveChangesAsync();
            }

            return true;
        }

        public async Task<TeamChannelData> GetTeamChannelDataAsync(int channelDbId, CancellationToken cancellationToken)
        {
            using (var context = new DataLayer.SSMEntities())
            {
                // This FindAsync overload takes the token first and the key after it. Find returns
                // null when no channel has that key, and the null is passed to the mapper as is.
                var dbChannelData = await context.MicrosoftTeamsChannels.FindAsync(cancellationToken, channelDbId);
                return _mapper.Map<DataLayer.MicrosoftTeamsChannel, TeamChannelData>(dbChannelData);
            }
        }

        /// <summary>
        /// Matches on ConnectedSiteID, returns the first channel found, and returns null before
        /// mapping when there is none.
        /// </summary>
        public async Task<TeamChannelData> GetTeamPrivateChannelDataBySiteCollectionIdAsync(int siteCollectionId,
            CancellationToken cancellationToken)
        {
            using (var context = new DataLayer.SSMEntities())
            {
                var dbChannelData = await context.MicrosoftTeamsChannels
                    .FirstOrDefaultAsync(ch => ch.ConnectedSiteID == siteCollectionId, cancellationToken);

                if (dbChannelData == null) return null;
                return _mapper.Map<DataLayer.MicrosoftTeamsChannel, TeamChannelData>(dbChannelData);
            }
        }

        /// <summary>
        /// Runs synchronously through OpenWithRetry. ExecuteScalar reads the first column of the
        /// first row as the bool result, so the procedure decides what counts as belonging to the
        /// tenant.
        /// </summary>
        public bool AreGroupsFromTenant(IEnumerable<int> groupIds, int tenantId)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return connection.OpenWithRetry(c => c.ExecuteScalar<bool>(new CommandDefinition(
                    "[dbo].[AreGroupsFromTenant]", new
                    {
                        GroupIDs = groupIds.CopyToTable().AsTableValuedParameter(),
                        TenantID = tenantId
                    }, commandType: CommandType.StoredProcedure)));
            }
        }

        #endregion
    }
}
