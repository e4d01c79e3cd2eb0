/*
 * Grants system-administrator permissions without consulting roles, repositories or the user
 * record: both overrides return SystemAdministrator, and the constructor only passes its
 * dependencies to PointSecurityContext.
 */
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;

namespace MivaVex.SecurityManager.Business.RoleBasedSecurity
{
    class PointElevatedSecurityContext:PointSecurityContext
    {
        internal PointElevatedSecurityContext(IPointUser user, IPointRolesService pointRolesService, ISecurityRepository securityRepository, IPointUserService pointUserService, IPrincipalRepository principalRepository) : base(user, pointRolesService, securityRepository, pointUserService, principalRepository)
        {
        }

        /// <summary>
        /// tenantId is never read, so every tenant gets the same result.
        /// </summary>
        public override PointUserPermissionsBase GetBasePermissions(int tenantId)
        {
            return new PointUserPermissionsBase() { PointRolePermissions = PointRBSBasePermissionsEnum.SystemAdministrator };
        }

        /// <summary>
        /// currentUser is ignored; the new T carries only the permission value and none of the
        /// user's data.
        /// </summary>
        protected override T getPointUserWithRolePermissions<T>(UserDto currentUser)
        {
            //base RBS.
            var user = new T() {PointRolePermissions= PointRBSBasePermissionsEnum.SystemAdministrator };

            return user;
        }
    }
}
