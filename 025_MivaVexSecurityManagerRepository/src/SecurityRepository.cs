/*
 * Reads and updates the tool's role-based security data through an Entity Framework context and,
 * for three stored procedures, through a Dapper call on a separate SQL connection. The owner
 * lookups start from the per-site role rows and reuse one shared query,
 * getSiteIdsWhereUserIsOwner, as a subquery so that the site, group and subordinate lookups each
 * run in their own context. Global role membership merges direct assignments with the flat
 * assignments that a stored procedure links to them. Each public method opens and disposes its own
 * context or connection, so no state is shared between calls.
 */
using Dapper;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.DataLayer;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Repository
{
    /// <summary>
    /// The tool's own role-based security. A role's root members are the principals assigned to it
    /// directly (PointRoleAssignments.PrincipalId); the flat members are the principals that
    /// [rbs].[CalculateFlatPointRoleAssignments] links to each assignment (PointRoleAssignments.Principals).
    /// Per-site roles are the RoleBaseSecurityRoles rows. Each call opens and disposes its own context.
    /// </summary>
    public class SecurityRepository : ISecurityRepository
    {
        /// <summary>
        /// The owned-site query is materialized inside the using block because it is an IQueryable
        /// that needs the live context; duplicate site ids are already removed by the helper.
        /// </summary>
        public HashSet<int> GetSiteIdsWhereUserIsOwner(UserDto user, params CollaboratorTypeEnum[] allowedRoleTypes)
        {
            using (var context = new SSMEntities())
            {
                return new HashSet<int>(getSiteIdsWhereUserIsOwner(context, user, allowedRoleTypes).ToList());
            }
        }

        /// <summary>
        /// Returns the ids of the tenant's unified groups whose connected site collection is one
        /// the user owns; groups with no connected site are left out.
        /// </summary>
        public HashSet<int> GetGroupIdsWhereUserIsOwner(UserDto user, params CollaboratorTypeEnum[] allowedRoleTypes)
        {
            using (var context = new SSMEntities())
            {
                // The site query is not run here: it stays an IQueryable and becomes a subquery of
                // the group query below, so both run as a single statement.
                var siteIds = getSiteIdsWhereUserIsOwner(context, user, allowedRoleTypes);

                return new HashSet<int>(context.ConnectedUnifiedGroups
                    .Where(g => g.TenantID == user.TenantId && g.ConnectedSiteCollectionID.HasValue && siteIds.Contains(g.ConnectedSiteCollectionID.Value))
                    .Select(g => g.ID)
                    .ToList());
            }
        }

        /// <summary>
        /// An AAD security group has no site, so no per-site role names its owners: the user owns a
        /// group when the group's owners principal holds the user among its members. The group is
        /// given by its members principal, the id its permissions are checked against.
        /// </summary>
        public HashSet<int> GetAadGroupIdsWhereUserIsOwner(UserDto user, params CollaboratorTypeEnum[] allowedRoleTypes)
        {
            using (var context = new SSMEntities())
            {
                // Joins each security group of the tenant to its owners principal and keeps the
                // group when the user's id is among that principal's members; groups with no
                // members principal are skipped because the result is that principal's id.
                return new HashSet<int>((from g in context.ConnectedSecurityGroups
                                         join owners in context.Principals on g.OwnersPrincipalID equals owners.PrincipalID
                                         where g.TenantID == user.TenantId
                                               && g.MembersPrincipalID.HasValue
                                               && owners.Members.Any(m => m.PrincipalID == user.Id)
                                         select g.MembersPrincipalID.Value).ToList());
            }
        }

        /// <summary>
        /// The principals that hold a permission or an administrator entry on a site the user owns.
        /// </summary>
        public HashSet<int> GetSubordinatePrincipalIds(UserDto user, CollaboratorTypeEnum[] allowedRoleTypes)
        {
            using (var context = new SSMEntities())
            {
                // Composed into the two queries below as a subquery; if the user owns no site,
                // both come back empty.
                var siteIds = getSiteIdsWhereUserIsOwner(context, user, allowedRoleTypes);

                var assigned = context.SharePointSiteRoleAssignments
                    .Where(a => siteIds.Contains(a.ConnectedSiteID))
                    .Select(a => a.PrincipalID);

                var administrators = context.SharePointSiteAdministrators
                    .Where(a => siteIds.Contains(a.ConnectedSiteID))
                    .Select(a => a.PrincipalID);

                // Union removes a principal that is both assigned and an administrator, and the
                // combined query runs once when ToList is called.
                return new HashSet<int>(assigned.Union(administrators).ToList());
            }
        }

        /// <summary>
        /// Runs the stored procedure for one site and expects no result; the connection is disposed
        /// when the call completes.
        /// </summary>
        public async Task CalculateAndSetAdminDataForSite(int siteId)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.OpenWithRetryAsync(connection, c => c.ExecuteAsync(new CommandDefinition(
                    "[rbs].[CalculateAndSetAdminDataForSite]",
                    new { SiteID = siteId },
                    commandType: CommandType.StoredProcedure,
                    commandTimeout: SSMEntities.DefaultCommandTimeout)));
            }
        }

        /// <summary>
        /// Returns the scalar that the stored procedure reports for the site.
        /// </summary>
        public async Task<int> CalculateExternalUsersOnSite(int siteId)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                var result = await SqlUtilities.OpenWithRetryAsync(connection, c => c.ExecuteScalarAsync<object>(new CommandDefinition(
                    "[rbs].[CalculateExternalUsersOnSite]",
                    new { SiteID = siteId },
                    commandType: CommandType.StoredProcedure,
                    commandTimeout: SSMEntities.DefaultCommandTimeout)));

                // No row or a NULL value counts as no external users.
                return result is int count ? count : 0;
            }
        }

        /// <summary>
        /// The base permissions of every enabled role the principal holds: global roles through their
        /// assignments, site-level roles through any per-site role of the principal.
        /// </summary>
        public async Task<IEnumerable<PointRBSBasePermissionsEnum>> GetPointUserPermissions(int userDbId)
        {
            using (var context = new SSMEntities())
            {
                // Any runs its own query at once, so the second query receives a plain boolean: if
                // the principal holds any per-site role anywhere, every enabled site-level role
                // counts.
                var hasSiteRole = context.RoleBaseSecurityRoles.Any(r => r.PrincipalID == userDbId);

                // A global role counts when the principal is assigned directly or appears among
                // the flat members of one of its assignments; Distinct keeps each base permission
                // once even if several roles grant it.
                var permissionIds = await context.PointRoles
                    .Where(r => !r.IsDisabled)
                    .Where(r => r.IsSiteLevel
                        ? hasSiteRole
                        : r.PointRoleAssignments.Any(a => a.PrincipalId == userDbId || a.Principals.Any(p => p.PrincipalID == userDbId)))
                    .SelectMany(r => r.PointBasePermissions.Select(p => p.BasePermissionId))
                    .Distinct()
                    .ToListAsync();

                // The stored ids are cast straight to the enum, so an id with no matching member
                // still comes through as an unnamed enum value.
                return permissionIds.Select(p => (PointRBSBasePermissionsEnum)p).ToList();
            }
        }

        public async Task<IEnumerable<PointRBSBasePermissionsEnum>> GetBasePermissionsForPointRole(int pointRoleId)
        {
            using (var context = new SSMEntities())
            {
                // Returns the role's permissions in storage order; a role with no rows gives an
                // empty list.
                var permissionIds = await context.PointBasePermissions
                    .Where(p => p.PointRoleId == pointRoleId)
                    .Select(p => p.BasePermissionId)
                    .ToListAsync();

                return permissionIds.Select(p => (PointRBSBasePermissionsEnum)p).ToList();
            }
        }

        /// <summary>
        /// Replaces the role's base permissions with the given ones, one row a permission.
        /// </summary>
        public async Task SetBasePermissionsForPointRole(int pointRoleId, IEnumerable<PointRBSBasePermissionsEnum> basePermissions)
        {
            using (var context = new SSMEntities())
            {
                // Removing and adding are both saved by the single SaveChangesAsync call, so the
                // role is not left without its old rows unless the new ones are saved too; an
                // empty input clears all of the role's permissions.
                context.PointBasePermissions.RemoveRange(context.PointBasePermissions.Where(p => p.PointRoleId == pointRoleId));

                // Distinct stops a permission given twice from becoming two rows; for example, a
                // role with old permissions {1, 2} and input {2, 2, 3} ends with rows for 2 and 3.
                context.PointBasePermissions.AddRange(basePermissions
                    .Distinct()
                    .Select(p => new PointBasePermission { PointRoleId = pointRoleId, BasePermissionId = (int)p }));

                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Runs the stored procedure that fills the flat members of every assignment, with no
        /// parameters, so the flat-member queries in this class depend on its last run.
        /// </summary>
        public async Task CalculateFlatPointRoleAssignments()
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.OpenWithRetryAsync(connection, c => c.ExecuteAsync(new CommandDefinition(
                    "[rbs].[CalculateFlatPointRoleAssignments]",
                    commandType: CommandType.StoredProcedure,
                    commandTimeout: SSMEntities.DefaultCommandTimeout)));
            }
        }

        public async Task SetPointRoleStatus(int pointRoleId, bool isEnabled)
        {
            using (var context = new SSMEntities())
            {
                // FirstAsync throws when no role has this id, so an unknown id fails instead of
                // being ignored.
                var role = await context.PointRoles.FirstAsync(r => r.Id == pointRoleId);
                // The stored flag is the inverse of the argument: enabling a role clears
                // IsDisabled.
                role.IsDisabled = !isEnabled;

                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// The members of the global roles, assigned directly or through the flat assignments: one
        /// row per role and principal of the tenant.
        /// </summary>
        public async Task<IEnumerable<PrincipalInfoWithPointRoleBasic>> GetPrincipalsInPointGlobalRoles(IEnumerable<int> pointRoleIds, int tenantId)
        {
            // The ids are turned into a list before the query so that the input is enumerated only
            // once and Contains can be translated into an IN list.
            var roleIds = pointRoleIds.ToList();

            using (var context = new SSMEntities())
            {
                return await flatMembers(context, roleIds, tenantId).ToListAsync();
            }
        }

        public async Task<Dictionary<int, int>> GetPrincipalsInPointGlobalRolesCount(IEnumerable<int> pointRoleIds, int tenantId)
        {
            var roleIds = pointRoleIds.ToList();

            using (var context = new SSMEntities())
            {
                // Grouping runs on the deduplicated member rows, so a principal who is both
                // assigned directly and a flat member of the same role counts once; roles with no
                // members in the tenant get no dictionary entry.
                return await flatMembers(context, roleIds, tenantId)
                    .GroupBy(m => m.PointRoleId)
                    .Select(g => new { PointRoleId = g.Key, Count = g.Count() })
                    .ToDictionaryAsync(g => g.PointRoleId, g => g.Count);
            }
        }

        public async Task<IEnumerable<int>> GetPrincipalsInPointSiteRoles(int tenantId, CollaboratorTypeEnum[] enabledSiteRoleTypes)
        {
            using (var context = new SSMEntities())
            {
                // Returns each principal once, however many sites or role types it holds.
                return await principalsInSiteRoles(context, tenantId, enabledSiteRoleTypes).ToListAsync();
            }
        }

        public async Task<int> GetPrincipalsInPointSiteRolesCount(int tenantId, CollaboratorTypeEnum[] enabledSiteRoleTypes)
        {
            using (var context = new SSMEntities())
            {
                // Counts distinct principals, so this matches the length of the list from
                // GetPrincipalsInPointSiteRoles for the same arguments.
                return await principalsInSiteRoles(context, tenantId, enabledSiteRoleTypes).CountAsync();
            }
        }

        /// <summary>
        /// The principals assigned to the roles directly, one row per role and principal.
        /// </summary>
        public async Task<IEnumerable<PrincipalInfoWithPointRole>> GetRootPointRoleMembers(List<int> pointRoleId, int tenantId)
        {
            using (var context = new SSMEntities())
            {
                // The tenant filter applies to the assigned principal, so an assignment whose
                // principal belongs to another tenant is left out.
                return await context.PointRoleAssignments
                    .Where(a => pointRoleId.Contains(a.PointRoleId) && a.Principal.TenantID == tenantId)
                    .Select(a => new PrincipalInfoWithPointRole
                    {
                        PointRoleId = a.PointRoleId,
                        PrincipalID = a.Principal.PrincipalID,
                        Name = a.Principal.Name,
                        PrincipalType = (PrincipalTypeEnum)a.Principal.PrincipalTypeID,
                        DisplayName = a.Principal.DisplayName,
                        Email = a.Principal.Email,
                        AccountEnabled = a.Principal.AccountEnabled,
                        ExternalUser = a.Principal.ExternalUser,
                        IsDeleted = a.Principal.IsDeleted,
                        Id = a.Principal.Id,
                        GroupSharingLinkKindID = a.Principal.GroupSharingLinkKindID,
                        LastLoggedIn = a.Principal.LastLoggedIn
                    })
                    .ToListAsync();
            }
        }

        public async Task<List<MivaVexPointRole>> GetPointRoles(HashSet<int> roleIds = null)
        {
            // A null set means no filter: ids stays null and the where clause passes every role,
            // while an empty set returns no roles.
            var ids = roleIds?.ToList();

            using (var context = new SSMEntities())
            {
                return await context.PointRoles
                    .Where(r => ids == null || ids.Contains(r.Id))
                    .Select(r => new MivaVexPointRole { Id = r.Id, IsSiteLevel = r.IsSiteLevel, IsDisabled = r.IsDisabled })
                    .ToListAsync();
            }
        }

        /// <summary>
        /// Assigns the role to each principal that does not hold it yet and returns every given
        /// principal that holds it afterwards.
        /// </summary>
        public async Task<List<int>> AddUsersToPointRole(int pointRoleId, IEnumerable<int> principalIds)
        {
            // Duplicates are dropped first so the same principal is never inserted twice in one
            // call.
            var ids = principalIds.Distinct().ToList();

            using (var context = new SSMEntities())
            {
                // Finds which of the given principals already hold the role directly; only the
                // rest get new rows below.
                var assigned = await context.PointRoleAssignments
                    .Where(a => a.PointRoleId == pointRoleId && ids.Contains(a.PrincipalId))
                    .Select(a => a.PrincipalId)
                    .ToListAsync();

                context.PointRoleAssignments.AddRange(ids
                    .Except(assigned)
                    .Select(id => new PointRoleAssignments { PointRoleId = pointRoleId, PrincipalId = id }));

                await context.SaveChangesAsync();

                // Returns every distinct given id, both the new ones and those already assigned,
                // since all of them hold the role once the save succeeds.
                return ids;
            }
        }

        /// <summary>
        /// Removes the principals' direct assignments to the role and returns the principals whose
        /// assignment was removed.
        /// </summary>
        public async Task<List<int>> RemoveAccessFromPointRole(int pointRoleId, IEnumerable<int> principalIds)
        {
            // Ids with no direct assignment are silently ignored and do not appear in the result.
            var ids = principalIds.Distinct().ToList();

            using (var context = new SSMEntities())
            {
                // Only direct assignment rows are loaded and deleted; flat membership held through
                // a group's assignment is not touched here.
                var assignments = await context.PointRoleAssignments
                    .Where(a => a.PointRoleId == pointRoleId && ids.Contains(a.PrincipalId))
                    .ToListAsync();

                context.PointRoleAssignments.RemoveRange(assignments);

                await context.SaveChangesAsync();

                // Ids come from the deleted rows, not the input, so the result lists only
                // principals that really lost an assignment.
                return assignments.Select(a => a.PrincipalId).Distinct().ToList();
            }
        }

        /// <summary>
        /// The principals assigned to the role directly through which the given principal holds it:
        /// the principal itself, or a group whose flat members hold it.
        /// </summary>
        public async Task<IEnumerable<int>> GetRootRoleIdsWhereUserIsMember(int pointRoleId, int principalId)
        {
            using (var context = new SSMEntities())
            {
                // Matches an assignment when its own principal is the given one or when the given
                // principal is among its flat members; Distinct collapses several assignments of
                // the same root principal.
                return await context.PointRoleAssignments
                    .Where(a => a.PointRoleId == pointRoleId
                        && (a.PrincipalId == principalId || a.Principals.Any(p => p.PrincipalID == principalId)))
                    .Select(a => a.PrincipalId)
                    .Distinct()
                    .ToListAsync();
            }
        }

        /// <summary>
        /// The principals that hold one of the given per-site roles on a site the permissions reach.
        /// </summary>
        public async Task<IEnumerable<CollaboratorInfo>> GetPointCollaborators(PointUserSitePermissions permissions, CollaboratorTypeEnum[] collaboratorTypes)
        {
            // Without any permission no query runs and an empty list is returned.
            if (!permissions.HasAnyPermission)
            {
                return new List<CollaboratorInfo>();
            }

            var types = collaboratorTypes.Select(t => (short)t).ToList();
            // Global read access skips the site filter entirely; otherwise only the sites listed
            // in the permissions count, and a null set is treated as no sites.
            var allSites = permissions.HasGlobalReadAccess;
            var siteIds = (permissions.DatabaseIdsWithPermissions ?? new HashSet<int>()).ToList();

            using (var context = new SSMEntities())
            {
                // Distinct is applied to the principals before the projection, so a principal
                // holding roles on several sites appears once.
                return await context.RoleBaseSecurityRoles
                    .Where(r => types.Contains(r.RoleBaseSecurityType) && (allSites || siteIds.Contains(r.ConnectedSiteID)))
                    .Select(r => r.Principal)
                    .Distinct()
                    .Select(p => new CollaboratorInfo
                    {
                        PrincipalID = p.PrincipalID,
                        Name = p.Name,
                        PrincipalType = (PrincipalTypeEnum)p.PrincipalTypeID,
                        DisplayName = p.DisplayName,
                        Email = p.Email,
                        AccountEnabled = p.AccountEnabled,
                        ExternalUser = p.ExternalUser,
                        IsDeleted = p.IsDeleted,
                        Id = p.Id,
                        GroupSharingLinkKindID = p.GroupSharingLinkKindID,
                        LastLoggedIn = p.LastLoggedIn
                    })
                    .ToListAsync();
            }
        }

        /// <summary>
        /// Returns an unexecuted query, so callers must use it before their context is disposed; a
        /// user with roles on site 12 under two allowed types yields 12 once, and an empty type
        /// list yields no sites.
        /// </summary>
        private static IQueryable<int> getSiteIdsWhereUserIsOwner(SSMEntities context, UserDto user, CollaboratorTypeEnum[] allowedRoleTypes)
        {
            // The enum values are converted to shorts outside the query so that Contains can be
            // compared with the short RoleBaseSecurityType column.
            var types = allowedRoleTypes.Select(t => (short)t).ToList();

            return context.RoleBaseSecurityRoles
                .Where(r => r.PrincipalID == user.Id && r.ConnectedSiteCollection.TenantID == user.TenantId && types.Contains(r.RoleBaseSecurityType))
                .Select(r => r.ConnectedSiteID)
                .Distinct();
        }

        /// <summary>
        /// Builds, without running it, a query of role and principal pairs from two sources, each
        /// assignment's own principal and its flat members, keeping only principals of the given
        /// tenant.
        /// </summary>
        private static IQueryable<PrincipalInfoWithPointRoleBasic> flatMembers(SSMEntities context, List<int> roleIds, int tenantId)
        {
            var assignments = context.PointRoleAssignments.Where(a => roleIds.Contains(a.PointRoleId));

            // Union already removes pairs found in both sources; for example, if role 4 is
            // assigned to a group 10 whose flat members are 10 and 11, the result is (4, 10) and
            // (4, 11).
            return assignments
                .Select(a => new { a.PointRoleId, a.Principal.PrincipalID, a.Principal.TenantID })
                .Union(assignments.SelectMany(a => a.Principals, (a, p) => new { a.PointRoleId, p.PrincipalID, p.TenantID }))
                .Where(m => m.TenantID == tenantId)
                .Select(m => new PrincipalInfoWithPointRoleBasic { PointRoleId = m.PointRoleId, PrincipalID = m.PrincipalID })
                .Distinct();
        }

        /// <summary>
        /// Returns an unexecuted query of distinct principal ids holding any of the given per-site
        /// role types on a site collection of the tenant; both the list and count methods build on
        /// it.
        /// </summary>
        private static IQueryable<int> principalsInSiteRoles(SSMEntities context, int tenantId, CollaboratorTypeEnum[] enabledSiteRoleTypes)
        {
            var types = enabledSiteRoleTypes.Select(t => (short)t).ToList();

            return context.RoleBaseSecurityRoles
                .Where(r => r.ConnectedSiteCollection.TenantID == tenantId && types.Contains(r.RoleBaseSecurityType))
                .Select(r => r.PrincipalID)
                .Distinct();
        }
    }
}
