/*
 * Reads and writes site-collection data through two routes: the Entity Framework context
 * SSMEntities for row lookups and single-row edits, and Dapper stored-procedure calls over
 * SqlUtilities.PointSqlConnection for set-based queries and bulk changes. Lists of ids,
 * permissions and types are turned into table-valued parameters with CopyToTable, mostly as
 * FilterIDsType rows, so one round trip covers a whole set. Every database call opens and disposes
 * its own context or connection, so calls share no state beyond the injected AutoMapper instance
 * and the FullControlSpId constant. Several methods return an empty result for empty input before
 * reaching the database. Some methods build on others: the basic-info lookups layer dictionaries
 * and projections over GetBasicSiteInfosAsync, GetPeoplePickerMappedSiteAdmins reshapes
 * GetSiteAdmins, and ArchiveSite/UnarchiveSite and
 * SoftDeleteSitesAndConnectedGroups/RestoreConnectedSitesAndGroups undo each other's changes.
 */
using AutoMapper;
using Dapper;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.DTO.ManagedPaths;
using MivaVex.SecurityManager.Base.DTO.Sites;
using MivaVex.SecurityManager.Base.DTO.Tenants;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Helpers;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Extensions;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.TableTypes;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.DataLayer;
using MivaVex.Standard.Reflection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static MivaVex.SecurityManager.DataLayer.Enums;
using PrincipalInfo = MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalInfo;
using MivaVex.SecurityManager.Base.Enums.IC;
using System.Data.Entity;
using MivaVex.SecurityManager.Base.Interfaces.Services;

namespace MivaVex.SecurityManager.Repository
{
    public class SitesRepository : ISitesRepository
    {
        /// <summary>
        /// Role identifier compared with SharePointSiteRoles.SPID in the full-control role queries
        /// and sent as RoleSPID to the principals-with-role procedure; it is public static, so
        /// other code can read the same value.
        /// </summary>
        public static readonly int FullControlSpId = 1073741829;

        /// <summary>
        /// AutoMapper instance that turns Entity Framework entities and Dapper rows into the DTO
        /// types this class returns.
        /// </summary>
        private IMapper mapper { get; set; }

        /// <summary>
        /// The mapper is the only dependency; connections and contexts are created per call, not
        /// injected.
        /// </summary>
        public SitesRepository(IMapper mapper)
        {
            this.mapper = mapper;
        }

        /// <summary>
        /// Loads the rows with this ID, eager-loading ConnectedUnifiedGroups so the mapping can
        /// read them while the context is still open, then maps the first row to SiteInfoLite. When
        /// no row matches, the using block ends and the method returns null.
        /// </summary>
        public async Task<SiteInfoLite> GetConnectedSiteCollectionByDbId(int id, CancellationToken cancellationToken)
        {
            using (SSMEntities entities = new SSMEntities())
            {
                List<DataLayer.ConnectedSiteCollection> siteCollection = await entities.ConnectedSiteCollections
                    .Where(x => x.ID == id)
                    .Include(x => x.ConnectedUnifiedGroups)
                    .ToListAsync(cancellationToken);

                if (siteCollection.Any())
                {
                    return this.mapper.Map<SiteInfoLite>(siteCollection.First());
                }
            }

            return null;
        }

        /// <summary>
        /// Synchronous batch version of the id lookup. The id sequence is copied to a list once so
        /// Entity Framework can translate Contains into a single IN query. The rows are mapped into
        /// a materialised list, so the caller gets SiteInfoLite objects that no longer need the
        /// context.
        /// </summary>
        public IEnumerable<SiteInfoLite> GetConnectedSiteCollectionByDbId(IEnumerable<int> ids)
        {
            using (SSMEntities entities = new SSMEntities())
            {
                // Ids with no row are left out. The list is mapped before the context is
                // disposed.
                List<int> idList = ids.ToList();
                List<DataLayer.ConnectedSiteCollection> siteCollections = entities.ConnectedSiteCollections
                    .Where(x => idList.Contains(x.ID))
                    .Include(x => x.ConnectedUnifiedGroups)
                    .ToList();

                return siteCollections.Select(db => this.mapper.Map<SiteInfoLite>(db)).ToList();
            }
        }

        /// <summary>
        /// Same shape as the id lookup but keyed by SiteGuid. It also eager-loads
        /// ConnectedSiteCollectionMetrics and maps to the richer SiteInfo. Null is returned when no
        /// row carries that guid.
        /// </summary>
        public async Task<SiteInfo> GetConnectedSiteCollectionBySiteGuid(Guid siteGuid, CancellationToken cancellationToken)
        {
            using (SSMEntities entities = new SSMEntities())
            {
                List<DataLayer.ConnectedSiteCollection> siteCollection = await entities.ConnectedSiteCollections
                    .Where(x => x.SiteGuid == siteGuid)
                    .Include(x => x.ConnectedUnifiedGroups)
                    .Include(x => x.ConnectedSiteCollectionMetrics)
                    .ToListAsync(cancellationToken);

                if (siteCollection.Any())
                {
                    return this.mapper.Map<SiteInfo>(siteCollection.First());
                }
            }

            return null;
        }

        /// <summary>
        /// Rows whose SiteGuid is null are excluded by the HasValue test before Contains is
        /// checked, so only site collections with a stored guid can match. Guids without a row add
        /// nothing to the result.
        /// </summary>
        public async Task<IEnumerable<SiteInfo>> GetConnectedSiteCollectionsBySiteGuid(List<Guid> siteGuids, CancellationToken cancellationToken)
        {
            using (SSMEntities entities = new SSMEntities())
            {
                var siteCollections = await entities.ConnectedSiteCollections
                    .Where(x => x.SiteGuid.HasValue &&
                        siteGuids.Contains(x.SiteGuid.Value))
                    .Include(x => x.ConnectedUnifiedGroups)
                    .Include(x => x.ConnectedSiteCollectionMetrics)
                    .ToListAsync(cancellationToken);

                return siteCollections.Select(db => this.mapper.Map<SiteInfo>(db));
            }
        }

        /// <summary>
        /// A caller with no site permissions gets an empty list without a database call. Otherwise
        /// the permission object is copied into the ConnectedSitesCollection table parameter, so
        /// the procedure sees the caller's site scope. ToList materialises the rows before the
        /// connection is disposed.
        /// </summary>
        public async Task<IEnumerable<SiteInfo>> GetAllSiteInfosAsync(int tenantId, PointUserSitePermissions sitePermissions, CancellationToken cancellationToken)
        {
            if (!sitePermissions.HasAnyPermission)
            {
                return new List<SiteInfo>();
            }

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return (await connection.OpenWithRetryAsync<IEnumerable<SiteInfo>>(c => c.QueryAsync<SiteInfo>(new CommandDefinition("[dbo].[GetAllSiteDetails]", new
                {
                    TenantID = tenantId,
                    ConnectedSitesCollection = sitePermissions.CopyToTable().AsTableValuedParameter()
                }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)))).ToList();
            }
        }

        /// <summary>
        /// Same permission guard and parameters as GetAllSiteInfosAsync, but it calls the
        /// loading-info procedure. GetSitesForListAsync builds on this method.
        /// </summary>
        public async Task<IEnumerable<SiteInfo>> GetAllSiteLoadingInfosAsync(int tenantId, PointUserSitePermissions sitePermissions, CancellationToken cancellationToken)
        {
            if (!sitePermissions.HasAnyPermission)
            {
                return new List<SiteInfo>();
            }

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return (await connection.OpenWithRetryAsync<IEnumerable<SiteInfo>>(c => c.QueryAsync<SiteInfo>(new CommandDefinition("[dbo].[GetAllSiteLoadingInfos]", new
                {
                    TenantID = tenantId,
                    ConnectedSitesCollection = sitePermissions.CopyToTable().AsTableValuedParameter()
                }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)))).ToList();
            }
        }


        /// <summary>
        /// Reads the caller's site permissions for the tenant from the security context, loads rows
        /// through GetAllSiteLoadingInfosAsync with no cancellation, and projects each row to
        /// SiteListInfo. Nullable columns get defaults. For example, a row with SharePointObjectID
        /// null and LastCrawlStatus 2 becomes SharePointObjectId 0 and LastCrawlStatus
        /// (LastCrawlStatusEnum)2, and a null crawl status becomes enum value 0.
        /// </summary>
        public async Task<IEnumerable<SiteListInfo>> GetSitesForListAsync(int tenantId, Base.Interfaces.IPointSecurityContext pointSecurityContext)
        {
            var sites = await GetAllSiteLoadingInfosAsync(tenantId, pointSecurityContext.GetSitePermissions(tenantId), CancellationToken.None);
            return sites.Select(s => new SiteListInfo
            {
                Id = s.DatabaseId,
                Type = s.SiteType,
                Title = s.SiteName,
                SiteUrl = s.Url,
                Guid = s.Guid,
                SharePointObjectId = s.SharePointObjectID ?? 0,
                LoadingState = s.LoadingState,
                State = s.State,
                StatusReason = s.StatusReason,
                LastRefreshTime = s.LastRefreshTime,
                LastSuccessfulSyncExecutedOn = s.LastSuccessfulSyncExecutedOn,
                LastCrawlStatus = (LastCrawlStatusEnum)(s.LastCrawlStatus ?? 0),
                LastCrawlDuration = s.LastCrawlDuration
            }).ToList();
        }

        /// <summary>
        /// Null or empty siteIds return an empty list without a query. Each site id and each
        /// requested type, cast to its int value, is wrapped in FilterIDsType and sent as its own
        /// table. A null siteTypes list becomes an empty type table.
        /// </summary>
        public async Task<IEnumerable<SiteInfoBase>> GetBasicSiteInfosAsync(int tenantId, CancellationToken cancellationToken, IEnumerable<int> siteIds, List<SiteTypeEnum> siteTypes = null)
        {
            if (siteIds.IsNullOrEmpty())
            {
                return new List<SiteInfoBase>();
            }

            var siteFilter = siteIds?.Select(sid => new FilterIDsType(sid)) ?? new FilterIDsType[] { };
            var siteTypesFilter = siteTypes?.Select(type => new FilterIDsType((int)type)) ?? new FilterIDsType[] { };

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetryAsync<IEnumerable<SiteInfoBase>>(
                    c => c.QueryAsync<SiteInfoBase>(new CommandDefinition("[dbo].[GetBaseSiteInfo]",
                        new { TenantID = tenantId, siteFilter = siteFilter.CopyToTable(), siteTypesFilter = siteTypesFilter.CopyToTable() },
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// Indexes GetBasicSiteInfosAsync results by DatabaseId. For ids [3, 8] the result is {3:
        /// info3, 8: info8}. ToDictionary throws ArgumentException if the procedure returns the
        /// same DatabaseId twice.
        /// </summary>
        public async Task<Dictionary<int, SiteInfoBase>> GetBasicSiteInfosByIdAsync(int tenantId, CancellationToken cancellationToken, IEnumerable<int> siteIds, List<SiteTypeEnum> siteTypes = null)
        {
            return (await this.GetBasicSiteInfosAsync(tenantId, cancellationToken, siteIds, siteTypes)).ToDictionary(s => s.DatabaseId);
        }

        /// <summary>
        /// Calls the same GetBaseSiteInfo procedure as GetBasicSiteInfosAsync but always sends an
        /// empty site table. There is no early return, so the procedure runs even when no type
        /// filter is given.
        /// </summary>
        public async Task<IEnumerable<SiteInfoBase>> GetAllBasicSiteInfosAsync(int tenantId, CancellationToken cancellationToken, List<SiteTypeEnum> siteTypes = null)
        {
            var siteFilter = new FilterIDsType[] { };
            var siteTypesFilter = siteTypes?.Select(type => new FilterIDsType((int)type)) ?? new FilterIDsType[] { };

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetryAsync<IEnumerable<SiteInfoBase>>(
                    c => c.QueryAsync<SiteInfoBase>(new CommandDefinition("[dbo].[GetBaseSiteInfo]",
                        new { TenantID = tenantId, siteFilter = siteFilter.CopyToTable(), siteTypesFilter = siteTypesFilter.CopyToTable() },
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// A single optional type is wrapped in a one-element list. Null passes null through, which
        /// leaves the type table empty. Results are keyed by DatabaseId, and ToDictionary throws on
        /// a repeated id.
        /// </summary>
        public async Task<Dictionary<int, SiteInfoBase>> GetAllBasicSiteInfosByIdAsync(int tenantId, CancellationToken cancellationToken, SiteTypeEnum? siteType = null)
        {
            return (await this.GetAllBasicSiteInfosAsync(tenantId, cancellationToken, siteType.HasValue ? new List<SiteTypeEnum> { siteType.Value } : null)).ToDictionary(s => s.DatabaseId);
        }

        /// <summary>
        /// Sites whose SharePointObjectID is null are dropped, so the result can be shorter than
        /// siteIds. For sites [1, 2] where only site 2 has object 40, the result is [40]. Empty
        /// siteIds give an empty list through GetBasicSiteInfosAsync.
        /// </summary>
        public async Task<List<int>> GetSharePointObjectIdsFromSiteIds(int tenantId, List<int> siteIds, CancellationToken cancellationToken)
        {
            return (await this.GetBasicSiteInfosAsync(tenantId, cancellationToken, siteIds)).Where(s => s.SharePointObjectID.HasValue).Select(s => s.SharePointObjectID.Value).ToList();
        }

        public async Task<List<int>> GetSiteIdsFromSharePointObjectIds(int tenantId, List<int> spObjectIds, CancellationToken cancellationToken)
        {
            var dt = spObjectIds
                .Select(x => new FilterIDsType(x) { })
                .ToList()
                .CopyToTable();

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return (await connection.OpenWithRetryAsync<IEnumerable<SharePointObjectData>>(
                    x => x.QueryAsync<SharePointObjectData>(new CommandDefinition("[dbo].[GetSharePointObjectsById]",
                        new
                        {
                            dt
                        },
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken))))
                    .Select(spo => spo.SiteId)
                    .Distinct()
                    .ToList();
            }
        }

        /// <summary>
        /// Entity Framework lookup of one SharePointSiteObjects row. FirstOrDefaultAsync yields 0
        /// when no row has that ID, so callers receive 0 rather than an exception for an unknown
        /// object.
        /// </summary>
        public async Task<int> GetSiteIdFromSharePointObjectId(int sharePointObjectId)
        {
            using (SSMEntities context = new SSMEntities())
            {
                return await context.SharePointSiteObjects
                    .Where(x => x.ID == sharePointObjectId)
                    .Select(x => x.ConnectedSiteID)
                    .FirstOrDefaultAsync();
            }
        }

        /// <summary>
        /// Null or empty siteIds return an empty list without a query. Otherwise each id becomes a
        /// FilterIDsType row and the procedure returns plain site ids.
        /// </summary>
        public async Task<IEnumerable<int>> GetSiteIdsWhereExternalUsersHavePermissions(int tenantId, List<int> siteIds, CancellationToken cancellationToken)
        {
            if (siteIds.IsNullOrEmpty())
            {
                return new List<int>();
            }

            var sitesFilterIDs = siteIds?.Select(siteId => new FilterIDsType(siteId)) ?? new FilterIDsType[] { };

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetryAsync<IEnumerable<int>>(
                    c => c.QueryAsync<int>(new CommandDefinition("[dbo].[GetSiteIdsWhereExternalUsersHavePermissions]",
                        new { TenantID = tenantId, sitesFilterIDs = sitesFilterIDs.CopyToTable() },
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// The connection is opened explicitly because ExecuteScalarAsync is called directly rather
        /// than through the OpenWithRetryAsync delegate overload. The procedure's first column of
        /// its first row is converted to int and returned.
        /// </summary>
        public async Task<int> EnsureSite(int tenantId, string siteUrl, Guid siteId, CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await connection.OpenWithRetryAsync();

                return await connection.ExecuteScalarAsync<int>("[dbo].[EnsureSiteCollection]",
                    new
                    {
                        TenantID = tenantId,
                        SiteURL = siteUrl,
                        SiteId = siteId
                    },
                    commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// DynamicParameters lets parameters be added only when needed. SiteCollections is added
        /// only when the filter holds items, so with an empty filter the procedure gets no value
        /// for it.
        /// </summary>
        public async Task<IEnumerable<SiteCollectionAdministratorInfo>> GetAdministrators(int tenantId, FilterValue<int> siteCollectionFilter, bool? accountEnabled, CancellationToken cancellationToken)
        {
            var parameters = new DynamicParameters();

            parameters.Add("TenantID", tenantId);
            if (siteCollectionFilter.Any())
            {
                parameters.Add("SiteCollections", siteCollectionFilter.Select(x => new FilterIDsType(x)).CopyToTable().AsTableValuedParameter());
            }

            if (accountEnabled.HasValue)
            {
                parameters.Add("AccountEnabled", accountEnabled.Value);
            }
            else
            {
                // AccountEnabled is added as a database null when no value is given, so the
                // parameter is always part of the call.
                parameters.Add("AccountEnabled", null);
            }

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetryAsync<IEnumerable<SiteCollectionAdministratorInfo>>(c => c.QueryAsync<SiteCollectionAdministratorInfo>(new CommandDefinition("[dbo].[GetSiteCollectionAdministrators]",
                        parameters,
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// If either list is null or empty, a default CheckUsersAreAdministratorsResult is returned
        /// without a query. Both id lists are wrapped as FilterIDsType tables, and the raw
        /// site-to-administrator rows go into the result's constructor.
        /// </summary>
        public async Task<CheckUsersAreAdministratorsResult> CheckIfUsersAreAdministrators(int tenantId, List<int> siteIds, IEnumerable<int> principalIds, CancellationToken cancellationToken)
        {
            if (siteIds is null || !siteIds.Any() || principalIds is null || !principalIds.Any())
            {
                return new CheckUsersAreAdministratorsResult();
            }

            var sitesFilterIDs = new List<FilterIDsType>();
            siteIds.ForEach(siteId => sitesFilterIDs.Add(new FilterIDsType(siteId)));

            var principalFilterIDs = new List<FilterIDsType>();
            principalIds.ForEach(principalId => principalFilterIDs.Add(new FilterIDsType(principalId)));

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return new CheckUsersAreAdministratorsResult(await connection.OpenWithRetryAsync<IEnumerable<SiteAdministratorMapDTO>>(
                    c => c.QueryAsync<SiteAdministratorMapDTO>(new CommandDefinition("[dbo].[CheckIfUsersAreSiteCollectionAdministrators]",
                        new { TenantID = tenantId, sitesFilterIDs = sitesFilterIDs.CopyToTable(), principalFilterIDs = principalFilterIDs.CopyToTable() },
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken))));
            }
        }

        /// <summary>
        /// Entity Framework query for one site's roles whose SPID equals FullControlSpId, leaving
        /// out rows flagged IsDeleted. The whole list is mapped to SharePointSiteRolesDto in one
        /// call.
        /// </summary>
        public async Task<IEnumerable<SharePointSiteRolesDto>> GetFullControlSharePointSiteRolesBySiteId(int siteCollectionId, CancellationToken cancellationToken)
        {
            using (SSMEntities context = new SSMEntities())
            {
                var spSiteRolesDb = await context.SharePointSiteRoles
                    .Where(spsr => spsr.ConnectedSiteID == siteCollectionId)
                    .Where(spsr => spsr.SPID == FullControlSpId)
                    .Where(spsr => !spsr.IsDeleted)
                    .ToListAsync(cancellationToken);

                return this.mapper.Map<List<SharePointSiteRolesDto>>(spSiteRolesDb);
            }
        }

        /// <summary>
        /// Same role filter across all sites, keyed by ConnectedSiteID. ToDictionaryAsync throws if
        /// two non-deleted full-control rows share a ConnectedSiteID, so the code relies on one
        /// such row per site. AutoMapper maps the dictionary values and keeps the keys.
        /// </summary>
        public async Task<Dictionary<int, SharePointSiteRolesDto>> GetAllFullControlSharePointSiteRoles()
        {
            using (SSMEntities context = new SSMEntities())
            {
                var spSiteRolesDb = await context.SharePointSiteRoles
                    .Where(spsr => spsr.SPID == FullControlSpId)
                    .Where(spsr => !spsr.IsDeleted)
                    .ToDictionaryAsync(spsr => spsr.ConnectedSiteID, spsr => spsr);

                return this.mapper.Map<Dictionary<int, SharePointSiteRolesDto>>(spSiteRolesDb);
            }
        }

        /// <summary>
        /// Returns every non-deleted role of the site, ordered by BasePermissionsID from highest to
        /// lowest. No cancellation token is taken.
        /// </summary>
        public async Task<IEnumerable<SharePointSiteRolesDto>> GetSharePointSiteRolesBySiteId(int siteCollectionId)
        {
            using (SSMEntities context = new SSMEntities())
            {
                var spSiteRolesDb = await context.SharePointSiteRoles
                    .Where(spsr => spsr.ConnectedSiteID == siteCollectionId)
                    .Where(spsr => !spsr.IsDeleted)
                    .OrderByDescending(spsr => spsr.BasePermissionsID)
                    .ToListAsync();

                return this.mapper.Map<List<SharePointSiteRolesDto>>(spSiteRolesDb);
            }
        }

        /// <summary>
        /// SiteCollections is sent only when the list has items. Any throws ArgumentNullException
        /// on a null list. RoleSPID is fixed to FullControlSpId, so the general role procedure
        /// returns only principals holding that role.
        /// </summary>
        public async Task<IEnumerable<PrincipalOnSiteInfo>> GetPrincipalsWithFullControlRoleOnSite(int tenantId, List<int> siteCollectionIds, CancellationToken cancellationToken)
        {
            var parameters = new DynamicParameters();

            parameters.Add("TenantID", tenantId);
            if (siteCollectionIds.Any())
            {
                parameters.Add("SiteCollections", siteCollectionIds.Select(x => new FilterIDsType(x)).CopyToTable().AsTableValuedParameter());
            }

            parameters.Add("RoleSPID", FullControlSpId);

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetryAsync<IEnumerable<PrincipalOnSiteInfo>>(c =>
                    c.QueryAsync<PrincipalOnSiteInfo>(new CommandDefinition("[dbo].[GetPrincipalsWithRoleOnSite]",
                        parameters,
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// All entries go in one table parameter, so the whole batch is a single procedure call.
        /// The connection is opened before ExecuteAsync because that call is not wrapped in
        /// OpenWithRetryAsync.
        /// </summary>
        public async Task AddSiteAdmins(IEnumerable<SiteAdminEntry> siteAdmins, CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await connection.OpenWithRetryAsync();
                await connection.ExecuteAsync(new CommandDefinition("[dbo].[AddSiteAdmins]", new { Admins = siteAdmins.CopyToTable().AsTableValuedParameter() }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken));
            }
        }

        /// <summary>
        /// Mirror of AddSiteAdmins: same table shape and call pattern, but calls the removal
        /// procedure.
        /// </summary>
        public async Task RemoveSiteAdmins(IEnumerable<SiteAdminEntry> siteAdmins, CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await connection.OpenWithRetryAsync();
                await connection.ExecuteAsync(new CommandDefinition("[dbo].[RemoveSiteAdmins]", new { Admins = siteAdmins.CopyToTable().AsTableValuedParameter() }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken));
            }
        }

        /// <summary>
        /// This gives site admins AND primary admin in the same list!
        /// </summary>
        public async Task<IEnumerable<SiteAdminsDTO>> GetSiteAdmins(FilterValue<int> siteIDs)
        {
            // When the filter reports IsAllSelected, the site table stays empty. Otherwise each
            // chosen id is added as a FilterIDsType row.
            var siteFilterTypeIds = new List<FilterIDsType>();
            if (!siteIDs.IsAllSelected)
            {
                foreach (var siteId in siteIDs)
                {
                    siteFilterTypeIds.Add(new FilterIDsType(siteId));
                }
            }

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                // Uses the plain QueryAsync overload, so no cancellation token reaches the
                // procedure.
                return (await connection.OpenWithRetryAsync<IEnumerable<SiteAdminsDTO>>(c => c.QueryAsync<SiteAdminsDTO>("[dbo].[GetSiteAdmins]", new { siteFilter = siteFilterTypeIds.CopyToTable() }, commandType: CommandType.StoredProcedure)));
            }
        }

        /// <summary>
        /// Builds the people-picker shape for one site from GetSiteAdmins. For example, rows (5,
        /// PrimaryAdmin), (7 "Zoe"), (5 as site admin), (9 "Adam") give PrimaryAdmin 5 and
        /// SiteAdministrators [9 Adam, 7 Zoe].
        /// </summary>
        public async Task<SiteAdminsPeoplePickerDTO> GetPeoplePickerMappedSiteAdmins(int siteId)
        {
            var admins = (await GetSiteAdmins(new FilterValue<int>(siteId))).ToList();
            var result = new SiteAdminsPeoplePickerDTO();
            // First throws InvalidOperationException when no row has AdminType PrimaryAdmin, which
            // includes a site with no admin rows at all.
            var primaryAdmin = admins.First(x => x.AdminType == AdminTypeEnum.PrimaryAdmin);
            result.PrimaryAdmin = mapper.Map<PeoplePickerPrincipalDTO>(primaryAdmin);
            // Rows are excluded by PrincipalID, not by row, so a primary admin who is also listed
            // as a site admin appears only once, as primary. The remaining admins are sorted by
            // DisplayName before mapping.
            result.SiteAdministrators = mapper.Map<List<PeoplePickerPrincipalDTO>>(admins
                .Where(x => x.PrincipalID != primaryAdmin.PrincipalID)
                .OrderBy(x => x.DisplayName)
                .ToList());

            return result;
        }

        /// <summary>
        /// First throws when no site has this ID. SaveChangesAsync returns the number of entries
        /// written: 1 when the owner changed, and 0 when Entity Framework detects that the value
        /// was already the same.
        /// </summary>
        public async Task<int> SetSiteOwner(int siteId, int ownerId)
        {
            using (SSMEntities context = new SSMEntities())
            {
                context.ConnectedSiteCollections.First(x => x.ID == siteId).SiteOwnerPrincipalID = ownerId;
                return await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Opens the connection explicitly and passes the object id and principal id as named
        /// procedure parameters. No result is read.
        /// </summary>
        public async Task AddPrincipalToSharePointSiteUsers(int principalId, int spObjectID)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await connection.OpenWithRetryAsync();
                await connection.ExecuteAsync("[dbo].[InsertPrincipalToSharePointSiteUsers]",
                                        new { SPObjectID = spObjectID, PrincipalID = principalId },
                                        commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Looks up sites by principal only; no tenant id is passed to the procedure.
        /// </summary>
        public async Task<IEnumerable<SitesWithUserInfo>> GetSharePointSitesWithUser(int principalId, CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetryAsync<IEnumerable<SitesWithUserInfo>>(
                    c => c.QueryAsync<SitesWithUserInfo>(new CommandDefinition("[dbo].[GetSharePointSitesWithUser]",
                        new
                        {
                            PrincipalId = principalId
                        },
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// The site permissions, group permissions and selected site types each go in as a separate
        /// table parameter. The using declaration keeps the connection open until the awaited query
        /// completes at the end of the method.
        /// </summary>
        public async Task<IEnumerable<InactiveContentDto>> GetInactiveContentAsync(
            int tenantId,
            PointUserSitePermissions sitePermissions,
            PointUserGroupPermissions groupPermissions,
            List<int> selectedSiteTypes,
            CancellationToken cancellationToken)
        {
            using var connection = SqlUtilities.PointSqlConnection();
            return await connection.OpenWithRetryAsync<IEnumerable<InactiveContentDto>>(
                c => c.QueryAsync<InactiveContentDto>(new CommandDefinition("[Reports].[InactiveContentReport]",
                    new
                    {
                        TenantID = tenantId,
                        ConnectedSitesCollection = sitePermissions.CopyToTable().AsTableValuedParameter(),
                        ConnectedGroupsCollection = groupPermissions.CopyToTable().AsTableValuedParameter(),
                        SelectedSiteTypesCollection = selectedSiteTypes.CopyToTable().AsTableValuedParameter(),
                    },
                    commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));
        }

        /// <summary>
        /// Gets information for Inactive Content.
        /// </summary>
        /// <param name="tenantId">Tenant identifier.</param>
        /// <returns>Information for Inactive Content.</returns>
        public async Task<IEnumerable<InactiveContentSiteInfo>> GetInactiveContentSiteInfos(int tenantId, int inactiveContentDaysThreshold, bool filterByEnabledAutomaticLifecycleRenewal = true)
        {
            // The day threshold and the lifecycle-renewal flag go to the procedure unchanged. The
            // flag defaults to true. No cancellation token is passed.
            using var connection = SqlUtilities.PointSqlConnection();

            return await connection.OpenWithRetryAsync<IEnumerable<InactiveContentSiteInfo>>(
                c => c.QueryAsync<InactiveContentSiteInfo>("[ic].[GetInactiveContentSiteInfos]",
                        new
                        {
                            TenantID = tenantId,
                            FilterByEnabledAutomaticLifecycleRenewal = filterByEnabledAutomaticLifecycleRenewal,
                            InactiveContentDaysThreshold = inactiveContentDaysThreshold
                        },
                        commandType: CommandType.StoredProcedure));
        }

        /// <summary>
        /// Gets information for Inactive Content.
        /// </summary>
        /// <param name="tenantId">Tenant identifier.</param>
        /// <returns>Information for Inactive Content.</returns>
        public async Task<IEnumerable<InactiveContentSiteInfo>> GetInactiveContentSiteInfosForPreview(int tenantId, bool filterByEnabledAutomaticLifecycleRenewal = true)
        {
            // Same as GetInactiveContentSiteInfos but without a day threshold, and it calls the
            // preview procedure.
            using var connection = SqlUtilities.PointSqlConnection();

            return await connection.OpenWithRetryAsync<IEnumerable<InactiveContentSiteInfo>>(
                c => c.QueryAsync<InactiveContentSiteInfo>("[ic].[GetInactiveContentSiteInfosForPreview]",
                        new
                        {
                            TenantID = tenantId,
                            FilterByEnabledAutomaticLifecycleRenewal = filterByEnabledAutomaticLifecycleRenewal
                        },
                        commandType: CommandType.StoredProcedure));
        }

        /// <summary>
        /// First throws when the site does not exist. The three fields are saved in one
        /// SaveChangesAsync. LifecycleManagementActionComment is the same column that ArchiveSite
        /// sets and UnarchiveSite clears.
        /// </summary>
        public async Task KeepSiteUntil(int siteId, int keptById, DateTime keptUntil, string comment)
        {
            using (SSMEntities context = new SSMEntities())
            {
                DataLayer.ConnectedSiteCollection db = context.ConnectedSiteCollections.First(x => x.ID == siteId);

                db.KeptByPrincipalID = keptById;
                db.KeepUntilDate = keptUntil;
                db.LifecycleManagementActionComment = comment;
                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Site ids go as a table, so one procedure call covers every site and its connected
        /// groups. The connection is opened explicitly before ExecuteAsync. No cancellation token
        /// is taken.
        /// </summary>
        public async Task SoftDeleteSitesAndConnectedGroups(int tenantId, List<int> siteIds, int deletedById, DateTime deletedOn, string comment)
        {
            using var connection = SqlUtilities.PointSqlConnection();

            await connection.OpenWithRetryAsync();

            await connection.ExecuteAsync("[ic].[SoftDeleteSitesAndConnectedGroups]",
                new
                {
                    TenantID = tenantId,
                    SiteIds = siteIds.CopyToTable(),
                    DeletedById = deletedById,
                    DeletedOn = deletedOn,
                    Comment = comment
                },
                commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Name is overwritten with newName, so the row no longer holds the previous name. The
        /// caller must keep that name to pass to UnarchiveSite. The state is stored as the int
        /// value of SiteStateEnum.Archived.
        /// </summary>
        public async Task ArchiveSite(int siteId, string newName, int archivedByPrincipalId, DateTime archivedOn, string comment)
        {
            using (SSMEntities context = new SSMEntities())
            {
                DataLayer.ConnectedSiteCollection db = context.ConnectedSiteCollections.First(x => x.ID == siteId);

                db.ArchivedOn = archivedOn;
                db.ArchivedByPrincipalID = archivedByPrincipalId;
                db.Name = newName;
                db.State = (int)SiteStateEnum.Archived;
                db.LifecycleManagementActionComment = comment;
                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// A single id is wrapped in a one-element list so it can use the same table-based
        /// procedure as the list overload. Rows are mapped to PrincipalInfo.
        /// </summary>
        public async Task<IEnumerable<PrincipalInfo>> GetSiteOrGroupOwners(int siteId, CancellationToken cancellationToken)
        {
            using var connection = SqlUtilities.PointSqlConnection();

            return await connection.OpenWithRetryAsync<IEnumerable<PrincipalInfo>>(c => c.QueryAsync<PrincipalInfo>(new CommandDefinition("[dbo].[GetSiteOrGroupOwners]",
                            new
                            {
                                siteIDs = new List<int>() { siteId }.CopyToTable()
                            },
                            commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));
        }

        /// <summary>
        /// Same procedure as the single-site overload, but Dapper maps the rows by column name to
        /// PrincipalOnSiteInfo instead.
        /// </summary>
        public async Task<IEnumerable<PrincipalOnSiteInfo>> GetSiteOrGroupOwners(List<int> siteIds, CancellationToken cancellationToken)
        {
            using var connection = SqlUtilities.PointSqlConnection();

            return await connection.OpenWithRetryAsync<IEnumerable<PrincipalOnSiteInfo>>(c => c.QueryAsync<PrincipalOnSiteInfo>(new CommandDefinition("[dbo].[GetSiteOrGroupOwners]",
                            new
                            {
                                siteIDs = siteIds.CopyToTable()
                            },
                            commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));
        }

        /// <summary>
        /// Replaces the stored membership of one group on one site: the existing rows are marked
        /// for removal, the new ones added, and both are written by one SaveChangesAsync. Entity
        /// Framework 6 wraps that save in a transaction, so old and new rows change together. An
        /// empty userIds clears the group's stored members.
        /// </summary>
        public async Task SaveGroupMembers(int groupId, IEnumerable<int> userIds, int siteId)
        {
            using (SSMEntities context = new SSMEntities())
            {
                IQueryable<ArchivedGroupMembership> existingMemberships = context.ArchivedGroupMemberships.Where(x => x.SiteID == siteId && x.GroupID == groupId);
                context.ArchivedGroupMemberships.RemoveRange(existingMemberships);

                IEnumerable<ArchivedGroupMembership> toAdd = userIds.Select(userId => new ArchivedGroupMembership { GroupID = groupId, UserID = userId, SiteID = siteId });
                context.ArchivedGroupMemberships.AddRange(toAdd);

                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Group ids go as a table, so one call returns stored memberships for several groups of
        /// one site.
        /// </summary>
        public async Task<IEnumerable<ArchivedGroupMembershipDTO>> GetAndDeleteArchivedGroupMembership(int siteId, IEnumerable<int> groupIds, CancellationToken cancellationToken)
        {
            using var connection = SqlUtilities.PointSqlConnection();

            return await connection.OpenWithRetryAsync<IEnumerable<ArchivedGroupMembershipDTO>>(
                c => c.QueryAsync<ArchivedGroupMembershipDTO>(new CommandDefinition("[ic].[GetAndDeleteArchivedGroupMemberships]",
                        new
                        {
                            SiteID = siteId,
                            GroupIds = groupIds.CopyToTable()
                        },
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));
        }

        /// <summary>
        /// Counterpart of SoftDeleteSitesAndConnectedGroups. It takes group ids explicitly
        /// alongside site ids, and both are sent as tables in one procedure call.
        /// </summary>
        public async Task RestoreConnectedSitesAndGroups(int tenantId, List<int> siteIds, List<int> groupIds, CancellationToken cancellationToken)
        {
            using var connection = SqlUtilities.PointSqlConnection();

            await connection.OpenWithRetryAsync();

            await connection.ExecuteAsync(new CommandDefinition("[ic].[RestoreSoftDeletedSitesAndConnectedGroups]",
                new
                {
                    TenantID = tenantId,
                    SiteIds = siteIds.CopyToTable(),
                    GroupIds = groupIds.CopyToTable()
                },
                commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken));
        }

        /// <summary>
        /// Undoes the fields ArchiveSite sets: it clears the archive date, the archiving principal
        /// and the action comment, restores the passed name, and sets the state to Active.
        /// KeptByPrincipalID and KeepUntilDate are left unchanged. First throws when the site is
        /// missing.
        /// </summary>
        public async Task UnarchiveSite(int siteId, string oldName)
        {
            using (SSMEntities context = new SSMEntities())
            {
                DataLayer.ConnectedSiteCollection db = context.ConnectedSiteCollections.First(x => x.ID == siteId);

                db.ArchivedOn = null;
                db.ArchivedByPrincipalID = null;
                db.Name = oldName;
                db.State = (int)SiteStateEnum.Active;
                db.LifecycleManagementActionComment = null;
                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Synchronous call. ExecuteScalar&lt;bool&gt; reads the first column of the first returned
        /// row as the answer for the whole id set.
        /// </summary>
        public bool AreSitesFromTenant(IEnumerable<int> siteIds, int tenantId)
        {
            using var connection = SqlUtilities.PointSqlConnection();

            return connection.OpenWithRetry<bool>(c => c.ExecuteScalar<bool>("[dbo].[AreSitesFromTenant]",
                    new
                    {
                        SiteIds = siteIds.CopyToTable().AsTableValuedParameter(),
                        TenantID = tenantId
                    },
                    commandType: CommandType.StoredProcedure));
        }

        /// <summary>
        /// Null or empty siteIds return an empty list without a query. Otherwise all ids go in one
        /// table parameter.
        /// </summary>
        public async Task<IEnumerable<SiteMemberCount>> GetSiteMemberCounts(int tenantId, IEnumerable<int> siteIds, CancellationToken cancellationToken)
        {
            if (siteIds.IsNullOrEmpty())
            {
                return new List<SiteMemberCount>();
            }

            using var connection = SqlUtilities.PointSqlConnection();

            return await connection.OpenWithRetryAsync<IEnumerable<SiteMemberCount>>(
                c => c.QueryAsync<SiteMemberCount>(new CommandDefinition("[dbo].[GetSiteMemberCounts]",
                        new
                        {
                            TenantID = tenantId,
                            SiteIds = siteIds.CopyToTable().AsTableValuedParameter()
                        },
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));
        }

        /// <summary>
        /// Member rows are grouped by SiteId into name lists. For example, rows (4, Ann), (4, Bob)
        /// and (9, Cy) give {4: [Ann, Bob], 9: [Cy]}. Sites with no members are missing from the
        /// dictionary rather than mapped to an empty list.
        /// </summary>
        public async Task<Dictionary<int, List<string>>> GetSiteMembers(int tenantId, IEnumerable<int> siteIds, CancellationToken cancellationToken)
        {
            if (siteIds.IsNullOrEmpty())
            {
                return new Dictionary<int, List<string>>();
            }

            using var connection = SqlUtilities.PointSqlConnection();

            return (await connection.OpenWithRetryAsync<IEnumerable<SiteMember>>(
                c => c.QueryAsync<SiteMember>(new CommandDefinition("[dbo].[GetSiteMembers]",
                        new
                        {
                            TenantID = tenantId,
                            SiteIds = siteIds.CopyToTable().AsTableValuedParameter()
                        },
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken))))
                        .GroupBy(x => x.SiteId)
                        .ToDictionary(x => x.Key, x => x.Select(y => y.MemberName).ToList());
        }

        /// <summary>
        /// Null or empty siteIds return early without opening a connection. Dapper sends the enum
        /// as its underlying integer value. Every listed site gets the same new setting.
        /// </summary>
        public async Task UpdateSiteSharingSettings(IEnumerable<int> siteIds, ExternalSharingCapabilityEnum newSharingSetting, CancellationToken cancellationToken)
        {
            if (siteIds.IsNullOrEmpty())
            {
                return;
            }

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await connection.OpenWithRetryAsync(c => c.ExecuteAsync(new CommandDefinition("[dbo].[UpdateSiteSharingSettings]",
                    new
                    {
                        SiteIds = siteIds.CopyToTable().AsTableValuedParameter(),
                        NewExternalSharingCapability = newSharingSetting
                    },
                    commandType: CommandType.StoredProcedure,
                    cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// Updates the external-user count of one connected site through the metrics procedure. The
        /// delegate form of OpenWithRetryAsync opens the connection and runs the command together.
        /// </summary>
        public async Task UpdateNumberOfExternalUsersOnSite(int connectedSiteId, int numberOfExternalUsers, CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await connection.OpenWithRetryAsync(c => c.ExecuteAsync(new CommandDefinition("[dbo].[UpdateConnectedSiteCollectionMetrics]",
                    new { connectedSiteId = connectedSiteId, externalUsersCount = numberOfExternalUsers },
                    commandType: CommandType.StoredProcedure,
                    cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// Site ids and role types, cast to int, are copied straight into tables without
        /// FilterIDsType wrapping. No cancellation token is taken.
        /// </summary>
        public async Task<IEnumerable<SiteCollaborator>> GetSiteCollaborators(
           int tenantId,
           List<int> siteIds,
           CollaboratorTypeEnum[] roleTypes)
        {
            var sitesFilterIDs = siteIds.CopyToTable();
            var roleTypesIDs = roleTypes.Select(x => (int)x).CopyToTable();

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetryAsync<IEnumerable<SiteCollaborator>>(
                    c => c.QueryAsync<SiteCollaborator>("[dbo].[GetSiteCollaborators]",
                        new { TenantID = tenantId, siteIds = sitesFilterIDs, roleTypeIDs = roleTypesIDs },
                        commandType: CommandType.StoredProcedure));
            }
        }

        /// <summary>
        /// FindAsync looks up the metrics row by primary key, with the cancellation token as the
        /// first argument of that overload. A missing row gives null rather than zero.
        /// </summary>
        public async Task<int?> GetExternalUsersCountBySiteId(int siteId, CancellationToken cancellationToken)
        {
            using (var context = new SSMEntities())
            {
                var metricsObject = await context.ConnectedSiteCollectionMetrics.FindAsync(cancellationToken, siteId);

                return metricsObject?.NumberOfExteranalUsers;
            }
        }
    }
}
