using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.BaseModels.ViewModelsSecurity;

namespace MivaVex.SecurityManager.Base.Interfaces.Repositories
{
    /// <summary>
    /// Repository for the tool's own role-based security: ownership lookups, the tool's roles,
    /// their base permissions and members, and collaborators.
    /// </summary>
    public interface ISecurityRepository
    {
        /// <summary>
        /// Dont update connected scs. This function is for Cleanup jobs.
        /// </summary>
        HashSet<int> GetSiteIdsWhereUserIsOwner(UserDto user, params CollaboratorTypeEnum[] allowedRoleTypes);

        /// <summary>
        /// Dont update connected scs. This function is for Cleanup jobs.
        /// </summary>
        HashSet<int> GetGroupIdsWhereUserIsOwner(UserDto user, params CollaboratorTypeEnum[] allowedRoleTypes);

        /// <summary>
        /// Dont update connected scs. This function is for Cleanup jobs.
        /// </summary>
        HashSet<int> GetAadGroupIdsWhereUserIsOwner(UserDto user, params CollaboratorTypeEnum[] allowedRoleTypes);

        /// <summary>
        /// Dont update connected scs. This function is for Cleanup jobs.
        /// </summary>
        HashSet<int> GetSubordinatePrincipalIds(UserDto user, CollaboratorTypeEnum[] allowedRoleTypes);

        /// <summary>
        /// Method requires ConnectedSites data available in database for current siteId<br></br>
        /// Dont update connected scs.<br></br>
        /// This function is for Cleanup jobs.
        /// </summary>
        Task CalculateAndSetAdminDataForSite(int siteId);

        /// <summary>
        /// Dont update connected scs. This function is for Cleanup jobs.
        /// </summary>
        Task<int> CalculateExternalUsersOnSite(int siteId);
        Task<IEnumerable<PointRBSBasePermissionsEnum>> GetPointUserPermissions(int userDbId);
        Task<IEnumerable<PointRBSBasePermissionsEnum>> GetBasePermissionsForPointRole(int pointRoleId);
        Task SetBasePermissionsForPointRole(int pointRoleId, IEnumerable<PointRBSBasePermissionsEnum> basePermissions);
        /// <summary>
        /// Takes no arguments, so any recalculation it does is not limited to one role or tenant.
        /// </summary>
        Task CalculateFlatPointRoleAssignments();
        Task SetPointRoleStatus(int pointRoleId, bool isEnabled);
        Task<IEnumerable<PrincipalInfoWithPointRoleBasic>> GetPrincipalsInPointGlobalRoles(IEnumerable<int> pointRoleIds, int tenantId);
        /// <summary>
        /// Count form of GetPrincipalsInPointGlobalRoles, returned as a dictionary keyed by int.
        /// </summary>
        Task<Dictionary<int, int>> GetPrincipalsInPointGlobalRolesCount(IEnumerable<int> pointRoleIds, int tenantId);
        Task<IEnumerable<int>> GetPrincipalsInPointSiteRoles(int tenantId, CollaboratorTypeEnum[] enabledSiteRoleTypes);
        Task<int> GetPrincipalsInPointSiteRolesCount(int tenantId, CollaboratorTypeEnum[] enabledSiteRoleTypes);
        Task<IEnumerable<PrincipalInfoWithPointRole>> GetRootPointRoleMembers(List<int> pointRoleId, int tenantId);
        /// <summary>
        /// roleIds defaults to null, so callers may leave the role set out.
        /// </summary>
        Task<List<MivaVexPointRole>> GetPointRoles(HashSet<int> roleIds = null);
        /// <summary>
        /// Returns a list of ints. RemoveAccessFromPointRole is the matching removal call with the
        /// same signature.
        /// </summary>
        Task<List<int>> AddUsersToPointRole(int pointRoleId, IEnumerable<int> principalIds);
        Task<List<int>> RemoveAccessFromPointRole(int pointRoleId, IEnumerable<int> principalIds);
        Task<IEnumerable<int>> GetRootRoleIdsWhereUserIsMember(int pointRoleId, int principalId);
        Task<IEnumerable<CollaboratorInfo>> GetPointCollaborators(PointUserSitePermissions permissions, CollaboratorTypeEnum[] collaboratorTypes);
    }
}
