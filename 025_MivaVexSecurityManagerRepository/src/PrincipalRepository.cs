/*
 * Reads and writes principal records (users, groups and external users) for a tenant in a SQL
 * database. Most methods call stored procedures through Dapper, and the rest go through the
 * SSMEntities Entity Framework context. Each database access creates a fresh connection or context
 * in a using block and disposes it before returning, so calls share no connection state; the only
 * instance state is the injected IMapper and the userDtoLambda projection. Id, Guid and name lists
 * are turned into table-valued parameters with CopyToTable over small row types such as
 * FilterIDsType and GuidValueType. Many methods return an empty result or null without opening a
 * connection when their inputs or permission objects leave nothing to fetch.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Dapper;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.TableTypes;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.DataLayer;
using MivaVex.Standard.Reflection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Repository
{
    public class PrincipalRepository : IPrincipalRepository
    {
        /// <summary>
        /// Maps projected Principal entities to UserDto in GetUser and the GetPrincipalFor*
        /// methods, and its ConfigurationProvider drives ProjectTo in GetGroupsByPrincipalIds.
        /// </summary>
        private readonly IMapper mapper;

        public PrincipalRepository(IMapper mapper)
        {
            this.mapper = mapper;
        }

        /// <summary>
        /// Builds user detail rows for the given ids and can flatten licenses and roles into
        /// comma-separated strings. Up to three stored procedures run one after another on the same
        /// connection, all filtered by the same id table. The license and role queries run only
        /// when includeRoleAndLicenseInfo is true.
        /// </summary>
        public async Task<IEnumerable<UserInfo>> GetAllUsersDetails(int tenantId, IEnumerable<int> userIds, CancellationToken cancellationToken, bool includeRoleAndLicenseInfo = true, bool excludeDeletedUsers = false)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                // The id table is built once and reused as UserFilterIDs in all three procedure
                // calls, so the license and role rows are filtered by the same ids as the main
                // query.
                System.Data.DataTable userFilterIds = userIds.Select(x => new FilterIDsType(x)).ToList().CopyToTable();

                var allUsers = await connection.OpenWithRetryAsync(c =>
                    c.QueryAsync<UserInfo>(
                        new CommandDefinition("[dbo].[GetAllUsersDetails]", new
                        {
                            TenantID = tenantId,
                            UserFilterIDs = userFilterIds
                        }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));
                // Deleted users are dropped in memory after the fetch. The license and role
                // queries below still get the unfiltered id table, but rows for removed users are
                // never looked up because the merge loop walks only the remaining users.
                allUsers = excludeDeletedUsers ? allUsers.Where(u => !u.IsDeleted).ToList() : allUsers;

                // When role and license info is not wanted, no query runs and an empty sequence is
                // used in its place, so the lookups built below are empty and unused.
                var userLicenses = includeRoleAndLicenseInfo ? (await connection.OpenWithRetryAsync(c =>
                     c.QueryAsync<UserLicenseInfo>(
                         new CommandDefinition("[dbo].[GetAllUserLicenses]",
                         new
                         {
                             TenantID = tenantId,
                             UserFilterIDs = userFilterIds
                         }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)))) : Enumerable.Empty<UserLicenseInfo>();

                var userADRolesTask = includeRoleAndLicenseInfo ? (await connection.OpenWithRetryAsync(c =>
                     c.QueryAsync<UserADRoleInfo>(new CommandDefinition("[dbo].[GetAllUserADRoles]", new
                     {
                         TenantID = tenantId,
                         UserFilterIDs = userFilterIds
                     }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)))) : Enumerable.Empty<UserADRoleInfo>();

                // ToLookup groups the rows per principal and keeps duplicates in arrival order.
                // For example, license rows (7, "A") and (7, "B") give lookup[7] = {"A", "B"},
                // which the loop joins into "A, B".
                var userLicenseLookup = userLicenses.ToLookup(l => l.PrincipalID, l => l.LicenseName);
                var userADRolesLookup = userADRolesTask.ToLookup(r => r.PrincipalID, r => r.RoleName);

                List<UserInfo> userList = new List<UserInfo>();

                // This early return hands back the rows from the first query, possibly without
                // deleted users, and skips the merge loop entirely.
                if (!includeRoleAndLicenseInfo)
                {
                    return allUsers;
                }

                foreach (var item in allUsers)
                {
                    // The Contains check means a user with no license rows keeps whatever Licenses
                    // value the first query mapped. Without it, an absent key would return an
                    // empty sequence and overwrite the value with "".
                    if (userLicenseLookup.Contains(item.PrincipalID))
                    {
                        item.Licenses = string.Join(", ", userLicenseLookup[item.PrincipalID]);
                    }

                    // Same rule for roles: Roles is overwritten only for users with at least one
                    // role row.
                    if (userADRolesLookup.Contains(item.PrincipalID))
                    {
                        item.Roles = string.Join(", ", userADRolesLookup[item.PrincipalID]);
                    }

                    userList.Add(item);
                }

                return userList;

            }
        }

        /// <summary>
        /// Permission-scoped variant. A subordinates object without any permission returns an empty
        /// list without opening a connection. Otherwise its DatabaseIdsWithPermissions become the
        /// id filter. excludeDeletedUsers is not passed, so deleted users are kept.
        /// </summary>
        public async Task<IEnumerable<UserInfo>> GetAllUsersDetails(int tenantId, PointUserSubordinates userSubordinates, CancellationToken cancellationToken, bool includeRoleAndLicenseInfo = true)
        {
            if (!userSubordinates.HasAnyPermission)
            {
                return new List<UserInfo>();
            }

            return await GetAllUsersDetails(tenantId, userSubordinates.DatabaseIdsWithPermissions, cancellationToken, includeRoleAndLicenseInfo);
        }

        /// <summary>
        /// Looks up users by Guid in one procedure call. Each Guid becomes one GuidValueType row of
        /// the UserGuids table parameter.
        /// </summary>
        public async Task<IEnumerable<UserInfo>> GetUsersDetailsByUserGuid(int tenantId, List<Guid> userGuids, CancellationToken cancellationToken)
        {
            // When IsNullOrEmpty reports no guids, an empty list returns and no connection is
            // opened.
            if (userGuids.IsNullOrEmpty())
            {
                return new List<UserInfo>(0);
            }

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetryAsync(c =>
                    c.QueryAsync<UserInfo>(
                        new CommandDefinition("[dbo].[GetUsersByGuid]", new
                        {
                            TenantID = tenantId,
                            UserGuids = userGuids.Select(g => new GuidValueType(g)).ToList().CopyToTable()
                        }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// Reads principal ids of one type for a tenant straight from the EF context. The Where,
        /// Select and optional Take are composed on the IQueryable and run as a single query at
        /// ToListAsync.
        /// </summary>
        public async Task<IEnumerable<int>> GetAllUserIds(int tenantId, CancellationToken cancellationToken, int maxUsers = -1)
        {
            using (var context = new SSMEntities())
            {
                int userPrincipalTypeID = 2;
                IQueryable<int> users = context.Principals.Where(p => p.PrincipalTypeID == userPrincipalTypeID && p.TenantID == tenantId).Select(p => p.PrincipalID);

                // The default -1, or anything lower, leaves the list uncapped. A value of 0 yields
                // an empty list, and 5 keeps at most five ids.
                if (maxUsers > -1)
                {
                    users = users.Take(maxUsers);
                }

                return await users.ToListAsync(cancellationToken);
            }
        }

        /// <summary>
        /// Two-step read. The first call fetches every external user of the tenant. The second
        /// passes their ids and the caller's site permissions as table parameters and returns rows
        /// per site.
        /// </summary>
        public async Task<IEnumerable<ExternalUsers>> GetAllExternalUsers(int tenantId, PointUserSitePermissions sitePermissions, CancellationToken cancellationToken)
        {
            // With no site permission nothing is returned, so an empty list comes back before any
            // connection is made.
            if (!sitePermissions.HasAnyPermission)
            {
                return new List<ExternalUsers>();
            }

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                IEnumerable<PrincipalInfo> allExternalUsers = await connection.OpenWithRetryAsync(c => c.QueryAsync<PrincipalInfo>(new CommandDefinition("[dbo].[GetAllExternalUsers]", new
                {
                    TenantID = tenantId,
                }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));

                // Both commands run on the same connection object. The first result is turned into
                // an id list by ToList before the second command's parameters are built.
                return await connection.OpenWithRetryAsync(c =>
                    c.QueryAsync<ExternalUsers>(
                        new CommandDefinition("[dbo].[GetExternalUsersPerSite]", new
                        {
                            TenantID = tenantId,
                            SitePermissions = sitePermissions.CopyToTable(),
                            ExternalUsers = allExternalUsers.Select(p => p.PrincipalID).ToList().CopyToTable()
                        }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// Calls the same procedure as GetAllExternalUsers but returns the principal rows
        /// themselves instead of feeding them into a per-site query.
        /// </summary>
        public async Task<IEnumerable<PrincipalInfo>> GetAllExternalUsersFromAAD(int tenantId, CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                var principals = await connection.OpenWithRetryAsync(c =>
                    c.QueryAsync<PrincipalInfo>(
                        new CommandDefinition("[dbo].[GetAllExternalUsers]", new
                        {
                            TenantID = tenantId
                        }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));

                // Only principals whose Id has a value are kept. The filter runs in memory over
                // the rows the procedure returned.
                return principals.Where(x => x.Id.HasValue);
            }
        }

        /// <summary>
        /// Returns the external users of one connected site exactly as the procedure yields them.
        /// </summary>
        public async Task<IEnumerable<UserInfo>> GetSiteCollectionExternalUsersAsync(int tenantId, int connectedSiteId, CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetryAsync(c =>
                    c.QueryAsync<UserInfo>(new CommandDefinition(
                        "[dbo].[GetExternalUsers]",
                        new { TenantID = tenantId, ConnectedSiteID = connectedSiteId },
                        commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// Single-principal overload. It wraps the id in a one-item list, calls the batch overload
        /// and returns that principal's entry, or an empty list if there is none.
        /// showPublicTeamsAccess keeps its default of true.
        /// </summary>
        public async Task<IEnumerable<UserPermissionAssignment>> GetUserPermissionAssignments(
            int tenantId,
            FilterValue<int> siteCollectionIds,
            int principalId,
            CancellationToken cancellationToken,
            List<int> siteRoleSPID = null)
        {
            return (await GetUserPermissionAssignments(tenantId, siteCollectionIds, new List<int>() { principalId }, cancellationToken, siteRoleSPID)).TryGetValue(principalId, out var assignments) ? assignments : new List<UserPermissionAssignment>();
        }

        /// <summary>
        /// Batch read of permission assignments grouped per principal. When the query runs, the
        /// result holds one key for every distinct requested id, even if the procedure returns no
        /// rows for it.
        /// </summary>
        public async Task<Dictionary<int, List<UserPermissionAssignment>>> GetUserPermissionAssignments(int tenantId, FilterValue<int> siteCollectionIds, IEnumerable<int> principalIds, CancellationToken cancellationToken, List<int> siteRoleSPID = null, bool showPublicTeamsAccess = true)
        {
            Dictionary<int, List<UserPermissionAssignment>> objectPermissionsByPrincipalId = new Dictionary<int, List<UserPermissionAssignment>>();

            // If either the site filter or the principal list is empty, no query runs and the
            // dictionary comes back with no keys at all, not even for the requested principals.
            if (siteCollectionIds.Any() && principalIds.Any())
            {
                List<FilterIDsType> siteCollectionFilterIDs = new List<FilterIDsType>();
                foreach (var siteCollectionId in siteCollectionIds)
                {
                    siteCollectionFilterIDs.Add(new FilterIDsType(siteCollectionId));
                }

                List<FilterIDsType> principalFilterIDs = new List<FilterIDsType>();
                foreach (var principalID in principalIds)
                {
                    principalFilterIDs.Add(new FilterIDsType(principalID));
                    // Seeding each key before the query lets the loop below call Add without
                    // checking for the key, and gives principals without assignments an empty
                    // list. A duplicate id resets its key to a new empty list and adds a second
                    // row to the filter table.
                    objectPermissionsByPrincipalId[principalID] = new List<UserPermissionAssignment>();
                }

                // A null role filter becomes an empty table, so the procedure always receives a
                // table parameter.
                IEnumerable<FilterIDsType> permissionLevelsFilterTypeIds = siteRoleSPID?.Select(id => new FilterIDsType(id)) ?? new List<FilterIDsType>();

                using (var connection = SqlUtilities.PointSqlConnection())
                {
                    foreach (var principalAssignments in await connection.OpenWithRetryAsync(c => c.QueryAsync<UserPermissionAssignmentMap>(new CommandDefinition(
                        "[dbo].[GetUserPermissionAssignments]", new
                        {
                            ConnectedSiteCollectionFilterIDs = siteCollectionFilterIDs.CopyToTable(),
                            PrincipalFilterIDs = principalFilterIDs.CopyToTable(),
                            TenantID = tenantId,
                            PermissionLevelsFilterTypeIDs = permissionLevelsFilterTypeIds.CopyToTable(),
                            IncludePermissionMaskSPIDs = 32,
                            ShouldIncludeEveryoneAccess = showPublicTeamsAccess
                        }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken))))
                    {

                        // Rows are bucketed by OriginalPrincipalID. The seeded keys line up with
                        // the output only when that column holds one of the requested principal
                        // ids.
                        objectPermissionsByPrincipalId[principalAssignments.OriginalPrincipalID].Add(principalAssignments);
                    }
                }
            }

            return objectPermissionsByPrincipalId;
        }

        /// <summary>
        /// Returns the role names of one principal. The ?. turns a null query result into null
        /// instead of throwing. No cancellation token is passed.
        /// </summary>
        public async Task<List<string>> GetUserRolesAsync(int principalId)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return (await connection.OpenWithRetryAsync(c => c.QueryAsync<string>("[dbo].[GetUserRoles]", new { PrincipalID = principalId }, commandType: CommandType.StoredProcedure)))?.AsList();
            }
        }

        public async Task<IEnumerable<PrincipalInRoleInfo>> GetUsersRolesAsync(int tenantId, List<int> principalIds)
        {
            // DynamicParameters is used so that the id table can be added conditionally.
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("TenantID", tenantId);
            // A null or empty list leaves PrincipalIds out of the call entirely, so only TenantID
            // is sent.
            if (principalIds != null && principalIds.Any())
            {
                parameters.Add("PrincipalIds", principalIds.Select(x => new FilterIDsType(x)).CopyToTable().AsTableValuedParameter());
            }

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetryAsync(c => c.QueryAsync<PrincipalInRoleInfo>("[dbo].[GetUsersRoles]", parameters, commandType: CommandType.StoredProcedure));
            }
        }

        /// <summary>
        /// FirstOrDefault returns null when the procedure yields no row and ignores any extra rows.
        /// </summary>
        public async Task<UserOneDriveInfo> GetUserOneDriveInfoAsync(int userId, CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return (await connection.OpenWithRetryAsync(c => c.QueryAsync<UserOneDriveInfo>(
                    new CommandDefinition("[dbo].[UserOneDriveInfo]", new { UserId = userId }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)))).FirstOrDefault();
            }
        }

        /// <summary>
        /// Same single-row pattern as GetUserOneDriveInfoAsync: null if no row, otherwise the first
        /// row only.
        /// </summary>
        public async Task<UserDetailsGridData> GetUserDetailsDataAsync(int principalId, CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return (await connection.OpenWithRetryAsync(c => c.QueryAsync<UserDetailsGridData>(
                    new CommandDefinition("[Reports].[UserDetailsInfo]", new { PrincipalId = principalId }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)))).FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns the rows of the report procedure for one principal. This overload takes no
        /// CommandDefinition, so the call carries no cancellation token.
        /// </summary>
        public async Task<IEnumerable<UserBasicData>> GetUsersManagedByPrincipal(int principalId)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetryAsync(c => c.QueryAsync<UserBasicData>(
                    "[Reports].[ManagerToUsers]",
                    new { PrincipalId = principalId },
                    commandType: CommandType.StoredProcedure));
            }
        }

        /// <summary>
        /// Each login name becomes a UserBasicData row with only Name set, and the sequence is sent
        /// as the LoginNames table.
        /// </summary>
        public async Task<IEnumerable<PrincipalInfo>> GetPrincipalsByLoginNames(int tenantId, List<string> loginNames)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetryAsync(c => c.QueryAsync<PrincipalInfo>(
                    "[dbo].[GetPrincipalsByLoginNames]",
                    new
                    {
                        TenantID = tenantId,
                        LoginNames = loginNames.Select(username => new UserBasicData { Name = username }).CopyToTable()
                    }, commandType: CommandType.StoredProcedure));
            }
        }

        /// <summary>
        /// Records a login time by tenant and user Guid and reports whether exactly one row was
        /// affected.
        /// </summary>
        public async Task<bool> SetLastUserLoginTime(Guid tenantGuid, Guid userGuid, DateTime loginTime)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                // Here the connection is opened first and ExecuteAsync is then called directly,
                // unlike the read methods, which pass their query as a lambda to
                // OpenWithRetryAsync.
                await connection.OpenWithRetryAsync();

                int rows = await connection.ExecuteAsync(
                    "[rbs].[SetUserLoginTime]",
                    new { tenantGuid, userGuid, loginTime },
                    commandType: CommandType.StoredProcedure);

                // ExecuteAsync returns the affected-row count. A count of 1 gives true, and 0 or
                // any other count gives false.
                return rows == 1;
            }
        }

        public async Task<Dictionary<int, DateTime>> GetLastUserLoginTimes(List<int> principalIds = null)
        {
            // A null list becomes an empty table parameter instead of being left out.
            IEnumerable<FilterIDsType> principalsParameter = (principalIds?.Select(x => new FilterIDsType(x)) ?? new List<FilterIDsType>());

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                var userLoginTimes = await connection.OpenWithRetryAsync(c => c.QueryAsync<UserLoginTime>(
                    "[rbs].[GetLastUserLoginTimes]", new { PrincipalsSelected = principalsParameter.CopyToTable() },
                    commandType: CommandType.StoredProcedure));

                // ToDictionary requires each PrincipalId to appear once in the result. ToLocalTime
                // converts with the server's time zone and treats a value whose Kind is
                // Unspecified as UTC.
                return userLoginTimes.ToDictionary(plt => plt.PrincipalId, plt => plt.LastLoginTime.ToLocalTime());
            }
        }

        /// <summary>
        /// Loads one principal through the EF context, reduces it with userDtoLambda and maps it to
        /// UserDto. A missing id gives the mapper a null source.
        /// </summary>
        public async Task<UserDto> GetUser(int principalId)
        {
            using (var context = new SSMEntities())
            {
                var principal = context.Principals.Select(userDtoLambda).FirstOrDefault(p => p.PrincipalID == principalId);
                // The query above runs synchronously. Task.FromResult only wraps the mapped value
                // to fit the async signature.
                return await Task.FromResult(mapper.Map<UserDto>(principal));
            }
        }
        /// <summary>
        /// Inserts one principal and returns the int the procedure selects. The PrincipalType enum
        /// is cast to its integer value for PrincipalTypeID.
        /// </summary>
        public async Task<int> InsertPrincipal(int tenantId, PrincipalInfo principal)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await connection.OpenWithRetryAsync();

                // QueryFirstAsync throws if the procedure returns no row. Otherwise the first
                // column of the first row is converted to int.
                return await connection.QueryFirstAsync<int>("[dbo].[InsertPrincipal]",
                new
                {
                    principal.Id,
                    TenantID = tenantId,
                    principal.Name,
                    principal.DisplayName,
                    PrincipalTypeID = (int)principal.PrincipalType,
                    principal.ExternalUser
                }, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Projection shared by GetUser and the GetPrincipalFor* methods. It copies only seven
        /// properties into a new Principal, so every other property reaches the mapper with its
        /// default value. As a field initializer it is set before the constructor body runs, so
        /// every method can use it.
        /// </summary>
        readonly Func<Principal, Principal> userDtoLambda = p => new Principal()
        {
            Id = p.Id,
            TenantID = p.TenantID,
            PrincipalID = p.PrincipalID,
            Email = p.Email,
            DisplayName = p.DisplayName,
            Name = p.Name,
            GroupSharingLinkKindID = p.GroupSharingLinkKindID
        };

        /// <summary>
        /// Finds a principal by login name within a tenant.
        /// </summary>
        public async Task<UserDto> GetPrincipalForUserName(int tenantId, string userName)
        {
            // A blank name or a tenant id below 1 returns null without creating a context.
            if (string.IsNullOrWhiteSpace(userName) || tenantId < 1)
            {
                return await Task.FromResult(default(UserDto));
            }

            // The query matches only rows without a SiteID that are not marked deleted.
            // FirstOrDefault takes a single row if several match.
            using (var context = new SSMEntities())
            {
                // Both names are lowered so the case-insensitive compare is translated and runs
                // in SQL.
                var userDto = context.Principals
                                                    .Where(u => u.TenantID == tenantId && u.SiteID == null && u.Name.ToLower() == userName.ToLower() && u.IsDeleted == false)
                                                    .Select(userDtoLambda).FirstOrDefault();

                return await Task.FromResult(mapper.Map<UserDto>(userDto));
            }
        }

        /// <summary>
        /// Same lookup as GetPrincipalForUserName, but for an external user whose stored name is
        /// built from the given address and the tenant's InitialDomain.
        /// </summary>
        public async Task<UserDto> GetPrincipalForExternalUserName(int tenantId, string userName)
        {
            if (string.IsNullOrWhiteSpace(userName) || tenantId < 1)
            {
                return await Task.FromResult(default(UserDto));
            }

            using (var context = new SSMEntities())
            {
                // The tenant row supplies InitialDomain. An unknown tenant id returns null before
                // the principal query runs.
                DataLayer.Tenant tenant = context.Tenants.FirstOrDefault(x => x.ID == tenantId);
                if (tenant == null)
                {
                    return await Task.FromResult(default(UserDto));
                }
                string extUserName = userName.Replace('@', '_') + "#EXT#@" + tenant.InitialDomain;

                var userDto = context.Principals.Where(u => u.TenantID == tenantId && u.SiteID == null && u.Name.ToLower() == extUserName.ToLower() && u.IsDeleted == false)
                                                .Select(userDtoLambda).FirstOrDefault();
                return await Task.FromResult(mapper.Map<UserDto>(userDto));
            }
        }

        /// <summary>
        /// Looks up a principal by Guid with the same SiteID and deletion filters as the name
        /// lookups. A null Guid returns null before a context is created, but tenantId is not
        /// range-checked here.
        /// </summary>
        public async Task<UserDto> GetPrincipalForGuid(int tenantId, Guid? userId)
        {
            if (!userId.HasValue)
            {
                return null;
            }

            using (var context = new SSMEntities())
            {
                var userDto = context.Principals.Where(u => u.TenantID == tenantId && u.SiteID == null && u.Id == userId && !u.IsDeleted)
                                            .Select(userDtoLambda).FirstOrDefault();

                return await Task.FromResult(mapper.Map<UserDto>(userDto));
            }
        }

        /// <summary>
        /// Maps each found principal id to the ManagerId of its Principals_Job record. Requested
        /// ids with no matching principal are absent from the dictionary, and a principal without a
        /// job record maps to null.
        /// </summary>
        public async Task<Dictionary<int, int?>> GetManagerIdsForPrincipalIds(IEnumerable<int> principalIds)
        {
            using (var context = new SSMEntities())
            {
                return await context.Principals
                    .Where(x => principalIds.Contains(x.PrincipalID))
                    .ToDictionaryAsync(x => x.PrincipalID, x => x.Principals_Job?.ManagerId);
            }
        }

        /// <summary>
        /// Filtered member read. The group ids, type filter and status filter become table
        /// parameters, and the procedure returns rows with hierarchy information down to maxDepth.
        /// </summary>
        public async Task<List<PrincipalWithHierarchyInfo>> GetGroupMembers(int tenantDatabaseId, FilterValue<int> groupPrincipalIDs, FilterValue<int> principalTypeIDs, FilterValue<int> principalStatusIDs, CancellationToken cancellationToken, int maxDepth)
        {
            // An empty group set returns an empty list without building filters or opening a
            // connection.
            if (!groupPrincipalIDs.Any())
            {
                return new List<PrincipalWithHierarchyInfo>();
            }

            List<FilterIDsType> principalTypeFilterIDs = new List<FilterIDsType>();
            // When a filter is AllSelected, its table stays empty instead of listing every id;
            // otherwise each selected id becomes one row. The status filter below follows the same
            // rule.
            if (!principalTypeIDs.IsAllSelected)
            {
                foreach (var principalID in principalTypeIDs)
                {
                    principalTypeFilterIDs.Add(new FilterIDsType(principalID));
                }
            }

            List<FilterIDsType> principalStatusFilterTypeIds = new List<FilterIDsType>();
            if (!principalStatusIDs.IsAllSelected)
            {
                foreach (var item in principalStatusIDs)
                {
                    principalStatusFilterTypeIds.Add(new FilterIDsType(item));
                }
            }

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                // The rows are materialised into a List, which callers such as
                // GetUsersInGroupDeepRecursive then modify in place.
                return (await connection.OpenWithRetryAsync(c => c.QueryAsync<PrincipalWithHierarchyInfo>(new CommandDefinition(
                    "[dbo].[GetFlattenedGroupMembers]",
                    new
                    {
                        GroupPrincipalIDs = groupPrincipalIDs.CopyToTable(),
                        TenantID = tenantDatabaseId,
                        PrincipalTypeFilterTypeIds = principalTypeFilterIDs.CopyToTable(),
                        PrincipalStatusFilterTypeIds = principalStatusFilterTypeIds.CopyToTable(),
                        MaxDepth = maxDepth
                    }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)))).ToList();
            }
        }

        /// <summary>
        /// Same input handling as the filtered GetGroupMembers, but calls the GetGroupOwners
        /// procedure.
        /// </summary>
        public async Task<List<PrincipalWithHierarchyInfo>> GetGroupOwners(int tenantDatabaseId, FilterValue<int> groupPrincipalIDs, FilterValue<int> principalTypeIDs, FilterValue<int> principalStatusIDs, CancellationToken cancellationToken, int maxDepth)
        {
            if (!groupPrincipalIDs.Any())
            {
                return new List<PrincipalWithHierarchyInfo>();
            }

            List<FilterIDsType> principalTypeFilterIDs = new List<FilterIDsType>();
            if (!principalTypeIDs.IsAllSelected)
            {
                foreach (var principalID in principalTypeIDs)
                {
                    principalTypeFilterIDs.Add(new FilterIDsType(principalID));
                }
            }

            List<FilterIDsType> principalStatusFilterTypeIds = new List<FilterIDsType>();
            if (!principalStatusIDs.IsAllSelected)
            {
                foreach (var item in principalStatusIDs)
                {
                    principalStatusFilterTypeIds.Add(new FilterIDsType(item));
                }
            }

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return (await connection.OpenWithRetryAsync(c => c.QueryAsync<PrincipalWithHierarchyInfo>(new CommandDefinition("[dbo].[GetGroupOwners]", new
                {
                    GroupPrincipalIDs = groupPrincipalIDs.CopyToTable(),
                    TenantID = tenantDatabaseId,
                    PrincipalTypeFilterTypeIds = principalTypeFilterIDs.CopyToTable(),
                    PrincipalStatusFilterTypeIds = principalStatusFilterTypeIds.CopyToTable(),
                    MaxDepth = maxDepth
                }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)))).ToList();
            }
        }

        /// <summary>
        /// Member overload without type or status filtering, fixed at MaxDepth 32. It then removes
        /// rows reached through nested groups of other types.
        /// </summary>
        public async Task<List<PrincipalWithHierarchyInfo>> GetGroupMembers(int tenantDatabaseId, IEnumerable<int> parentIDs, CancellationToken cancellationToken, Base.Enums.PrincipalTypeEnum containingPrincipalTypes)
        {
            // The same FilterValue goes to the query and to the trimming step, so direct-child
            // checks use exactly the requested parent ids.
            var groupPrincipalIDs = new FilterValue<int>(parentIDs);
            var rows = await GetGroupMembers(tenantDatabaseId, groupPrincipalIDs, FilterValue<int>.AllSelected, FilterValue<int>.AllSelected, cancellationToken, 32);
            return keepRowsUnderContainingGroups(rows, groupPrincipalIDs, containingPrincipalTypes);
        }

        /// <summary>
        /// Owner counterpart of the overload above, with the same steps.
        /// </summary>
        public async Task<List<PrincipalWithHierarchyInfo>> GetGroupOwners(int tenantDatabaseId, IEnumerable<int> parentIDs, CancellationToken cancellationToken, Base.Enums.PrincipalTypeEnum containingPrincipalTypes)
        {
            var groupPrincipalIDs = new FilterValue<int>(parentIDs);
            var rows = await GetGroupOwners(tenantDatabaseId, groupPrincipalIDs, FilterValue<int>.AllSelected, FilterValue<int>.AllSelected, cancellationToken, 32);
            return keepRowsUnderContainingGroups(rows, groupPrincipalIDs, containingPrincipalTypes);
        }

        // Keeps the rows that sit directly in one of the given groups, or in a nested group of the
        // containing type; rows reached through nested groups of other types are left out.
        private static List<PrincipalWithHierarchyInfo> keepRowsUnderContainingGroups(List<PrincipalWithHierarchyInfo> rows, ICollection<int> groupPrincipalIDs, Base.Enums.PrincipalTypeEnum containingPrincipalTypes)
        {
            // Any row whose PrincipalType equals containingPrincipalTypes counts as a container,
            // whatever its depth, so chains of such groups stay reachable.
            var containingGroupIDs = new HashSet<int>(rows.Where(r => r.PrincipalType == containingPrincipalTypes).Select(r => r.PrincipalID));
            // Worked example: requested group 10; rows are user 1 (parent 10), group 20 of the
            // containing type (parent 10), user 2 (parent 20), group 30 of another type (parent
            // 10) and user 3 (parent 30). The set is {20}, so rows 1, 20, 2 and 30 stay and user 3
            // is dropped. Rows without a ParentID are always kept.
            return rows.Where(r => !r.ParentID.HasValue || groupPrincipalIDs.Contains(r.ParentID.Value) || containingGroupIDs.Contains(r.ParentID.Value)).ToList();
        }

        /// <summary>
        /// Reads every member under one group to depth 32 and clears ParentID on its direct
        /// children.
        /// </summary>
        public async Task<List<PrincipalWithHierarchyInfo>> GetUsersInGroupDeepRecursive(int tenantDatabaseId, int groupPrincipalID, CancellationToken cancellationToken)
        {
            var rows = await GetGroupMembers(tenantDatabaseId, new FilterValue<int>(groupPrincipalID), FilterValue<int>.AllSelected, FilterValue<int>.AllSelected, cancellationToken, 32);
            // A row that sits directly in the group carries no ParentID.
            rows.Where(r => r.ParentID == groupPrincipalID).ToList().ForEach(r => r.ParentID = null);
            // The same list instance is returned after the in-place change.
            return rows;
        }

        /// <summary>
        /// EF query over the given ids that keeps only rows with a SiteID and PrincipalTypeID 3.
        /// ProjectTo turns the mapper configuration into the query's select list, so only
        /// GroupInfo's mapped columns are read.
        /// </summary>
        public async Task<IEnumerable<GroupInfo>> GetGroupsByPrincipalIds(List<int> principalIds)
        {
            using (var entities = new SSMEntities())
            {
                return (await entities.Principals.Where(x => x.SiteID != null && x.PrincipalTypeID == 3
                        && principalIds.Contains(x.PrincipalID))
                    .ProjectTo<GroupInfo>(mapper.ConfigurationProvider)
                    .ToListAsync());
            }
        }

        /// <summary>
        /// Deletes by database id through the procedure and returns nothing.
        /// </summary>
        public async Task DeleteSharePointGroup(int databaseId)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await connection.OpenWithRetryAsync();
                await connection.ExecuteAsync("[dbo].[DeleteSharePointGroup]",
                    new { PrincipalID = databaseId },
                    commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Resolves a name within one connected site to its principal id.
        /// </summary>
        public async Task<int?> GetSharePointGroupIDByName(int tenantId, int connectedSiteId, string loginName)
        {
            using (var context = new SSMEntities())
            {
                var id = context.Principals.Where(x => x.TenantID == tenantId && x.SiteID == connectedSiteId && x.Name == loginName)
                    .Select(x => x.PrincipalID)
                    .FirstOrDefault();

                // FirstOrDefault on an int projection yields 0 when nothing matches, so only a
                // positive id is returned and 0 or below becomes null.
                if (id > 0) return await Task.FromResult(id);

                return await Task.FromResult(default(int?));
            }
        }

        /// <summary>
        /// Returns the procedure's GroupInfo rows for the tenant.
        /// </summary>
        public async Task<IEnumerable<GroupInfo>> GetSpecialSecurityGroups(int tenantId, CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetryAsync(c => c.QueryAsync<GroupInfo>(new CommandDefinition("[dbo].[GetSpecialSecurityGroups]",
                    new { TenantID = tenantId }
                    , commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// A null id list returns an empty list without opening a connection. An empty list still
        /// calls the procedure, with an empty table.
        /// </summary>
        public async Task<List<PrincipalInfo>> GetAllPrincipals(int tenantDatabaseId, List<int> principalIds, CancellationToken cancellationToken)
        {
            if (principalIds == null)
            {
                return new List<PrincipalInfo>();
            }

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return (await connection.OpenWithRetryAsync(c => c.QueryAsync<PrincipalInfo>(new CommandDefinition("[dbo].[GetAllPrincipals]",
                    new
                    {
                        TenantID = tenantDatabaseId,
                        PrincipalIDS = principalIds.CopyToTable()
                    }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)))).ToList();
            }
        }

        /// <summary>
        /// This method and the three below share one shape: one principal id in, the procedure's
        /// rows out. Only the procedure name and row type differ.
        /// </summary>
        public async Task<IEnumerable<PrincipalUnifiedGroupMembership>> GetPrincipalUnifiedGroupMembershipsAsync(int principalId, CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetryAsync(c => c.QueryAsync<PrincipalUnifiedGroupMembership>(new CommandDefinition("[dbo].[GetPrincipalUnifiedGroupMemberships]", new
                {
                    PrincipalID = principalId
                }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));
            }
        }

        public async Task<IEnumerable<PrincipalUnifiedGroupMembership>> GetPrincipalUnifiedGroupOwnershipsAsync(int principalId, CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetryAsync(c => c.QueryAsync<PrincipalUnifiedGroupMembership>(new CommandDefinition("[dbo].[GetPrincipalUnifiedGroupOwnerships]", new
                {
                    PrincipalID = principalId
                }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));
            }
        }

        public async Task<IEnumerable<PrincipalGroupMembership>> GetPrincipalGroupMemberships(int principalId, CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetryAsync(c => c.QueryAsync<PrincipalGroupMembership>(new CommandDefinition("[dbo].[GetPrincipalGroupMemberships]", new
                {
                    PrincipalID = principalId
                }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));
            }
        }

        public async Task<IEnumerable<PrincipalGroupMembership>> GetPrincipalGroupOwnerships(int principalId, CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetryAsync(c => c.QueryAsync<PrincipalGroupMembership>(new CommandDefinition("[dbo].[GetPrincipalGroupOwnerships]", new
                {
                    PrincipalID = principalId
                }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// Sends all given principals as one table and returns the rows the procedure yields.
        /// ConfigureAwait(false) on both awaits lets their continuations run without the captured
        /// context.
        /// </summary>
        public async Task<IEnumerable<PrincipalInfo>> EnsurePrincipals(int tenantId, IEnumerable<EnsurePrincipalTableTypeDTO> principals)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await connection.OpenWithRetryAsync().ConfigureAwait(false);

                return await connection.QueryAsync<PrincipalInfo>("[dbo].[EnsurePrincipals]", new
                {
                    TenantID = tenantId,
                    Principals = principals.CopyToTable()
                }, commandType: CommandType.StoredProcedure).ConfigureAwait(false);
            }
        }

        public async Task RemoveMemberFromGroupsAsync(int tenantId, int connectedSiteCollectionId, List<string> groupNames, int principalId, CancellationToken cancellationToken)
        {
            // The group names are converted to SingleStringValue rows before the connection is
            // opened.
            List<SingleStringValue> groupNamesTabled = groupNames.Select(x => new SingleStringValue() { Name = x }).ToList();
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await connection.OpenWithRetryAsync();
                await connection.ExecuteAsync(new CommandDefinition("[dbo].[RemoveMemberFromGroups]", new
                {
                    TenantID = tenantId,
                    ConnectedSiteCollectionID = connectedSiteCollectionId,
                    GroupNames = groupNamesTabled.CopyToTable().AsTableValuedParameter(),
                    PrincipalID = principalId
                }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken));
            }
        }

        /// <summary>
        /// Removes one role assignment identified by connected site, role assignment object id and
        /// principal.
        /// </summary>
        public async Task RemovePrincipalRoleAssignmentsAsync(int connectedSiteCollectionId, Guid spObjectId, int principalId)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await connection.OpenWithRetryAsync();
                await connection.ExecuteAsync("[dbo].[RemovePrincipalRoleAssignment]", new
                {
                    ConnectedSiteCollectionId = connectedSiteCollectionId,
                    RoleAssignmentSPObjectID = spObjectId,
                    PrincipalDatabaseId = principalId
                }, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// The whole assignment list goes to the procedure as one table parameter in a single call.
        /// </summary>
        public async Task InsertPrincipalRoleAssignmentsAsync(int connectedSiteCollectionId, List<UpdateRoleAssignmentsDTO> addRoleAssignments, CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await connection.OpenWithRetryAsync();
                await connection.ExecuteAsync(new CommandDefinition(
                    "[dbo].[InsertPrincipalRoleAssignments]",
                    new
                    {
                        ConnectedSiteCollectionId = connectedSiteCollectionId,
                        PrincipalRoleAssignments = addRoleAssignments.CopyToTable().AsTableValuedParameter()
                    }, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken));
            }
        }

        /// <summary>
        /// Removes one principal from the site administrators of a connected site collection.
        /// </summary>
        public async Task RemoveUserFromSiteAdministratorsAsync(int connectedSiteCollectionId, int principalId)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await connection.OpenWithRetryAsync();
                await connection.ExecuteAsync("[dbo].[RemovePrincipalSiteAdministrator]",
                    new { ConnectedSiteCollectionId = connectedSiteCollectionId, PrincipalDatabaseId = principalId },
                    commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// ExecuteScalarAsync&lt;int&gt; returns the first column of the first row converted to
        /// int.
        /// </summary>
        public async Task<int> GetSpecificSharingLinkSetting(int id)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetryAsync(c =>
                    c.ExecuteScalarAsync<int>("[dbo].[GetSpecificSharingLinkSetting]",
                     new { Id = id },
                        commandType: CommandType.StoredProcedure));
            }
        }

        /// <summary>
        /// Synchronous, unlike the other methods here. It blocks the caller until the procedure
        /// returns and converts its scalar result to bool.
        /// </summary>
        public bool ArePrincipalsFromTenant(IEnumerable<int> principalIds, int tenantId)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return connection.OpenWithRetry(c =>
                    c.ExecuteScalar<bool>(new CommandDefinition("[dbo].[ArePrincipalsFromTenant]", new
                    {
                        PrincipalIDS = principalIds.CopyToTable().AsTableValuedParameter(),
                        TenantID = tenantId
                    }, commandType: CommandType.StoredProcedure)));
            }
        }

        /// <summary>
        /// Loads the entity by key, sets AccountEnabled and saves. A missing id throws instead of
        /// being ignored.
        /// </summary>
        public async Task SetUserSignIn(int userId, bool signInEnabled)
        {
            using (var context = new SSMEntities())
            {
                var principal = await context.Principals.FindAsync(userId);
                if (principal == null)
                {
                    throw new Exception($"User with DB ID {userId} was not found");
                }

                // Setting a property on the tracked entity marks it modified, so SaveChangesAsync
                // writes this change.
                principal.AccountEnabled = signInEnabled;

                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// All logins go to the procedure as one table in a single call.
        /// </summary>
        public async Task SetLastUserAADLogins(int tenantId, IEnumerable<SimplePrincipalTypeDTO> logins, CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await connection.OpenWithRetryAsync();
                await connection.ExecuteAsync(new CommandDefinition(
                    "[dbo].[UpdateTenantPrincipalsAuditInfo]",
                    new
                    {
                        TenantID = tenantId,
                        SimplePrincipals = logins.CopyToTable()
                    },
                    commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken));
            }
        }

        /// <summary>
        /// All group name and member pairs go to the procedure as one table in a single call.
        /// </summary>
        public async Task AddMembersToGroupsAsync(int tenantId, int connectedSiteCollectionId, List<GroupNameMembershipDTO> groupNameMembership, CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await connection.OpenWithRetryAsync();
                await connection.ExecuteAsync(new CommandDefinition(
                    "[dbo].[AddMembersToGroupsByName]",
                    new
                    {
                        TenantId = tenantId,
                        ConnectedSiteCollectionID = connectedSiteCollectionId,
                        MembershipValues = groupNameMembership.CopyToTable().AsTableValuedParameter()
                    },
                    commandType: CommandType.StoredProcedure,
                    cancellationToken: cancellationToken));
            }
        }

        /// <summary>
        /// The site ids are sent as one table parameter, and the procedure's rows are returned as
        /// they come.
        /// </summary>
        public async Task<IEnumerable<SharePointGroupPermissionMetaData>> GetSharePointGroupsPermissionMetaData(int tenantId, IEnumerable<int> siteIds)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetry(c
                    => c.QueryAsync<SharePointGroupPermissionMetaData>(
                        "[dbo].[GetSharePointGroupsPermissionMetaData]",
                        new { TenantID = tenantId, SiteIDs = siteIds.CopyToTable().AsTableValuedParameter() },
                        commandType: CommandType.StoredProcedure));
            }
        }

        /// <summary>
        /// Each security group Guid becomes one GuidValueType row of the GroupIDs table.
        /// </summary>
        public async Task<IEnumerable<SecurityGroupUserInfo>> GetSecurityGroupsPrincipals(int tenantId, IEnumerable<Guid> secGroupIds)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetry(c
                    => c.QueryAsync<SecurityGroupUserInfo>("[dbo].[GetSecurityGroupsPrincipals]", new
                    {
                        TenantID = tenantId,
                        GroupIDs = secGroupIds.Select(g => new GuidValueType(g)).ToList().CopyToTable()
                    }, commandType: CommandType.StoredProcedure));
            }
        }

        /// <summary>
        /// Unlike the Guid variant above, the int ids are copied to a table directly without a row
        /// wrapper type.
        /// </summary>
        public async Task<IEnumerable<SecurityGroupUserInfo>> GetSecurityGroupsPrincipalsByPrincipalId(int tenantId, List<int> securityGroupIds)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetry(c
                    => c.QueryAsync<SecurityGroupUserInfo>("[dbo].[GetSecurityGroupsPrincipalsByPrincipalId]", new
                    {
                        TenantID = tenantId,
                        SecurityGroupIds = securityGroupIds.CopyToTable().AsTableValuedParameter()
                    }, commandType: CommandType.StoredProcedure));
            }
        }

        /// <summary>
        /// Both public methods delegate to markPrincipalAsDeleted: a date marks the principal
        /// deleted, and null restores it.
        /// </summary>
        public Task SetPrincipalIsDeleted(int principalId, DateTime deletedDateTime)
        {
            return markPrincipalAsDeleted(principalId, deletedDateTime);
        }

        public Task SetPrincipalIsRestored(int principalId)
        {
            return markPrincipalAsDeleted(principalId, null);
        }

        /// <summary>
        /// IsDeleted is derived from whether a date was given, so the two columns always change
        /// together. For example, SetPrincipalIsDeleted(5, t) stores IsDeleted true with
        /// DeletedDateTime t, and SetPrincipalIsRestored(5) stores false with null. An unknown id
        /// throws before anything is saved.
        /// </summary>
        async Task markPrincipalAsDeleted(int principalId, DateTime? deletedDateTime)
        {
            using (var context = new SSMEntities())
            {
                var principal = await context.Principals.FindAsync(principalId);
                if (principal == null)
                {
                    throw new Exception($"MarkUserAsDeleted: principal with id {principalId} was not found");
                }

                principal.IsDeleted = deletedDateTime.HasValue;
                principal.DeletedDateTime = deletedDateTime;

                await context.SaveChangesAsync();
            }
        }
    }
}
