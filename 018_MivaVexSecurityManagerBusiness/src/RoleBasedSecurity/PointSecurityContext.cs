/*
 * Resolves the current user for a tenant and builds role-based permission objects for sites,
 * groups, Aad groups and subordinate principals. Every public query first loads the user through
 * GetUser, maps the user to role permissions through the roles service, and then either returns at
 * once for global read access or asks the security repository for the ids the user owns under
 * roles that grant collaborator access. The asynchronous lookups are waited on synchronously, so
 * each call blocks its thread. The context holds no state besides the injected services and the
 * user.
 */
using System.Security.Principal;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;

// ReSharper disable once CheckNamespace
namespace MivaVex.SecurityManager.Business.RoleBasedSecurity
{
    //theoretically we only need external constructor in factory
    // ReSharper disable once UnusedMember.Global
    internal class PointSecurityContext : IPointSecurityContext
    {
        /// <summary>
        /// Protected, so a subclass can read the user; the other dependencies are private.
        /// </summary>
        protected readonly IPointUser _user;
        private readonly IPointRolesService _pointRolesService;
        private readonly ISecurityRepository _securityRepository;
        private readonly IPointUserService _pointUserService;
        private readonly IPrincipalRepository _principalRepository;

        internal PointSecurityContext(IPointUser user, IPointRolesService pointRolesService, ISecurityRepository securityRepository, IPointUserService pointUserService, IPrincipalRepository principalRepository)
        {
            _user = user;
            _pointRolesService = pointRolesService;
            _securityRepository = securityRepository;
            _pointUserService = pointUserService;
            _principalRepository = principalRepository;
        }

        public virtual UserDto GetUser(int tenantId)
        {
            // A service user is resolved through the principal repository by its user name, and
            // any other user is fetched through the user service by its Id.
            if (_user is PointServiceUser serviceUser)
            {
                return _principalRepository.GetPrincipalForUserName(tenantId, serviceUser.UserName).GetAwaiter().GetResult();
            }

            return _pointUserService.GetPointUser(tenantId, _user.Id).GetAwaiter().GetResult();
        }

        public virtual PointUserPermissionsBase GetBasePermissions(int tenantId)
        {
            // Each call goes through GetUser again, so the user is resolved anew on every
            // permission query.
            var pointRBSBasePermissionsEnum = _pointRolesService.GetUserPermissions(GetUser(tenantId));
            return new PointUserPermissionsBase
            {
                PointRolePermissions = pointRBSBasePermissionsEnum
            };
        }

        public PointUserSitePermissions GetSitePermissions(int tenantId)
        {
            var activeDirectoryUser = GetUser(tenantId);
            var pointUserWithRolePermissions = getPointUserWithRolePermissions<PointUserSitePermissions>(activeDirectoryUser);

            // With global read access the role permissions come back straight away, and
            // DatabaseIdsWithPermissions is not assigned by this method.
            if (pointUserWithRolePermissions.HasGlobalReadAccess)
            {
                return pointUserWithRolePermissions;
            }

            var rolesWithAccessForPointCollaborators = _pointRolesService.GetRolesWithAccessForPointCollaborators(pointUserWithRolePermissions);

            // The empty set is assigned explicitly, so callers can read DatabaseIdsWithPermissions
            // without a repository call; for example, a user with per-site access but zero
            // collaborator roles gets zero site ids.
            if (!pointUserWithRolePermissions.HasPerSiteAccess || rolesWithAccessForPointCollaborators.Length == 0)
            {
                pointUserWithRolePermissions.DatabaseIdsWithPermissions = new System.Collections.Generic.HashSet<int>();
                return pointUserWithRolePermissions;
            }

            // The repository returns only the sites the user owns through one of the collaborator
            // roles, and that set becomes the permitted ids.
            var siteIdsWhereUserIsOwner = _securityRepository.GetSiteIdsWhereUserIsOwner(activeDirectoryUser, rolesWithAccessForPointCollaborators);

            pointUserWithRolePermissions.DatabaseIdsWithPermissions = siteIdsWhereUserIsOwner;

            return pointUserWithRolePermissions;
        }

        /// <summary>
        /// Follows the same steps as GetSitePermissions, but the owned ids come from the group
        /// lookup.
        /// </summary>
        public PointUserGroupPermissions GetGroupPermissions(int tenantId)
        {
            var activeDirectoryUser = GetUser(tenantId);
            var pointUserWithRolePermissions = getPointUserWithRolePermissions<PointUserGroupPermissions>(activeDirectoryUser);

            if (pointUserWithRolePermissions.HasGlobalReadAccess)
            {
                return pointUserWithRolePermissions;
            }

            var rolesWithAccessForPointCollaborators = _pointRolesService.GetRolesWithAccessForPointCollaborators(pointUserWithRolePermissions);

            if (!pointUserWithRolePermissions.HasPerSiteAccess || rolesWithAccessForPointCollaborators.Length == 0)
            {
                pointUserWithRolePermissions.DatabaseIdsWithPermissions = new System.Collections.Generic.HashSet<int>();
                return pointUserWithRolePermissions;
            }

            var groupIdsWhereUserIsOwner = _securityRepository.GetGroupIdsWhereUserIsOwner(activeDirectoryUser, rolesWithAccessForPointCollaborators);

            pointUserWithRolePermissions.DatabaseIdsWithPermissions = groupIdsWhereUserIsOwner;

            return pointUserWithRolePermissions;
        }

        /// <summary>
        /// Follows the same steps once more, with the ids taken from
        /// GetAadGroupIdsWhereUserIsOwner.
        /// </summary>
        public PointUserGroupPermissions GetAadGroupPermissions(int tenantId)
        {
            var activeDirectoryUser = GetUser(tenantId);
            var pointUserWithRolePermissions = getPointUserWithRolePermissions<PointUserGroupPermissions>(activeDirectoryUser);

            if (pointUserWithRolePermissions.HasGlobalReadAccess)
            {
                return pointUserWithRolePermissions;
            }

            var rolesWithAccessForPointCollaborators = _pointRolesService.GetRolesWithAccessForPointCollaborators(pointUserWithRolePermissions);

            if (!pointUserWithRolePermissions.HasPerSiteAccess || rolesWithAccessForPointCollaborators.Length == 0)
            {
                pointUserWithRolePermissions.DatabaseIdsWithPermissions = new System.Collections.Generic.HashSet<int>();
                return pointUserWithRolePermissions;
            }

            var groupIdsWhereUserIsOwner = _securityRepository.GetAadGroupIdsWhereUserIsOwner(activeDirectoryUser, rolesWithAccessForPointCollaborators);

            pointUserWithRolePermissions.DatabaseIdsWithPermissions = groupIdsWhereUserIsOwner;

            return pointUserWithRolePermissions;
        }

        public PointUserSubordinates GetSubordinates(int tenantId)
        {
            var activeDirectoryUser = GetUser(tenantId);
            var pointUserWithRolePermissions = getPointUserWithRolePermissions<PointUserSubordinates>(activeDirectoryUser);

            if (pointUserWithRolePermissions.HasGlobalReadAccess)
            {
                return pointUserWithRolePermissions;
            }

            var rolesWithAccessForPointCollaborators = _pointRolesService.GetRolesWithAccessForPointCollaborators(pointUserWithRolePermissions);

            // Unlike the site and group methods, this one does not check HasPerSiteAccess; only an
            // empty collaborator role list leads to the empty set.
            if (rolesWithAccessForPointCollaborators.Length == 0)
            {
                pointUserWithRolePermissions.DatabaseIdsWithPermissions = new System.Collections.Generic.HashSet<int>();
                return pointUserWithRolePermissions;
            }

            // These are principal ids of subordinates, not site or group ids, stored in the same
            // DatabaseIdsWithPermissions property.
            var subordinatePrincipalIds = _securityRepository.GetSubordinatePrincipalIds(activeDirectoryUser, rolesWithAccessForPointCollaborators);

            pointUserWithRolePermissions.DatabaseIdsWithPermissions = subordinatePrincipalIds;

            return pointUserWithRolePermissions;
        }

        /// <summary>
        /// Returns on the first hit: global read, then exchange-log read, then any site permission,
        /// then any group permission. Aad groups and subordinates are not consulted. Each step
        /// calls GetUser again, so in the worst case the user is resolved three times.
        /// </summary>
        public bool UserHasPermissionsOnAnyResource(int tenantId)
        {
            var basePermissions = GetBasePermissions(tenantId);
            if (basePermissions.HasGlobalReadAccess) return true;
            if (basePermissions.HasExchangeLogReadAccess) return true;

            var sitePermissions = GetSitePermissions(tenantId);
            if (sitePermissions.HasAnyPermission) return true;

            var groupPermissions = GetGroupPermissions(tenantId);
            return groupPermissions.HasAnyPermission;
        }

        /// <summary>
        /// Builds any permission type that has a parameterless constructor and fills only
        /// PointRolePermissions; the method is virtual, so a subclass can replace how role
        /// permissions are attached.
        /// </summary>
        protected virtual T getPointUserWithRolePermissions<T>(UserDto currentUser) where T : PointUserPermissionsBase<T>, new()
        {
            var permissions = _pointRolesService.GetUserPermissions(currentUser);
            var pointUserWithRolePermissions = new T
            {
                PointRolePermissions = permissions
            };

            return pointUserWithRolePermissions;
        }
    }
}
