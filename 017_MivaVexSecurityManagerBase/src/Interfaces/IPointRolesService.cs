/*
 * Role-based access operations: reading a user's base permissions, listing roles with their
 * members and member counts, assigning or removing access, and computing site admin data. Batch
 * queries take role ids plus a tenant id and return int-keyed dictionaries, so several roles are
 * resolved in one call; long-running assign and remove calls report through an IProgressNotifier.
 */
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using System.Collections.Generic;
using System.Security.Principal;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Base.Interfaces
{
    public interface IPointRolesService
    {
        /// <summary>
        /// Synchronous, unlike most members here.
        /// </summary>
        PointRBSBasePermissionsEnum GetUserPermissions(UserDto user);
        Task RecalculatePointRoles();
        Task SetPointRoleStatus(int pointRoleId, bool isEnabled);
        Task<Dictionary<int, List<PrincipalInfo>>> GetRoleMembers(List<int> pointRoleIds, int tenantId);
        Task<Dictionary<int, int>> GetRoleMembersCount(List<int> pointRoleIds, int tenantId);
        Task<Dictionary<int, List<PrincipalInfo>>> GetRootPointRoleMembers(List<int> pointRoleIds, int tenantId);
        Task<PointRBSBasePermissionsEnum> GetBasePermissionsForPointRole(int pointRoleId);
        Task<List<MivaVexPointRole>> GetPointRoles(HashSet<int> roleIds = null);
        CollaboratorTypeEnum[] GetRolesWithAccessForPointCollaborators(PointUserPermissionsBase userPermissions = null);
        Task<IEnumerable<CollaboratorInfo>> GetPointCollaborators(PointUserSitePermissions permissions);
        Task CalculateAndSetAdminDataForSite(int siteId);
        Task<int> CalculateExternalUsersOnSite(int siteId);
        Task SetBasePermissionsForPointRole(int pointRoleId, PointRBSBasePermissionsEnum basePermissions);
        /// <summary>
        /// One of two overloads: this one takes a DTO and reports through a progress notifier,
        /// while the next takes a role id and principal ids and returns a list of ints.
        /// </summary>
        Task AssignUsersToPointRole(AssignUsersToPointRoleDTO assignUsersToRoleData, IProgressNotifier progressNotifier);
        Task<List<int>> AssignUsersToPointRole(int pointRoleId, IEnumerable<int> principalIds);
        Task RemoveAccessFromPointRole(RemoveAccessFromPointRoleDTO removeAccessData, IProgressNotifier progressNotifier, IPointSecurityContext pointSecurityContext);
    }
}
