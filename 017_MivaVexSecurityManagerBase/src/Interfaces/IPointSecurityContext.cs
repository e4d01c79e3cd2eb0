/*
 * Per-user permission view. Every query takes a tenant id, so one context answers for any tenant
 * the caller names, returning the user, base, site, group and AAD group permissions, and
 * subordinates.
 */
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;

namespace MivaVex.SecurityManager.Base.Interfaces
{
    public interface IPointSecurityContext
    {
        UserDto GetUser(int tenantId);
        PointUserPermissionsBase GetBasePermissions(int tenantId);
        PointUserSitePermissions GetSitePermissions(int tenantId);
        PointUserGroupPermissions GetGroupPermissions(int tenantId);
        PointUserGroupPermissions GetAadGroupPermissions(int tenantId);
        PointUserSubordinates GetSubordinates(int tenantId);
        bool UserHasPermissionsOnAnyResource(int tenantId);
    }
}
