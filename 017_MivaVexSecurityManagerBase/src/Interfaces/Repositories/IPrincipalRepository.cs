using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;

namespace MivaVex.SecurityManager.Base.Interfaces.Repositories
{
    /// <summary>
    /// Repository for users, groups and other principals of a tenant, their group memberships and
    /// ownerships, and the role assignments they hold on sites and objects.
    /// </summary>
    public interface IPrincipalRepository
    {
        /// <summary>
        /// includeRoleAndLicenseInfo defaults to true, so callers that need only basic user data
        /// have to pass false themselves.
        /// </summary>
        Task<IEnumerable<UserInfo>> GetAllUsersDetails(int tenantId, IEnumerable<int> userIds, CancellationToken cancellationToken = default, bool includeRoleAndLicenseInfo = true, bool excludeDeletedUsers = false);
        Task<IEnumerable<UserInfo>> GetAllUsersDetails(int tenantId, PointUserSubordinates userSubordinates, CancellationToken cancellationToken, bool includeRoleAndLicenseInfo = true);
        Task<IEnumerable<UserInfo>> GetUsersDetailsByUserGuid(int tenantId, List<Guid> userGuids, CancellationToken cancellationToken = default);
        /// <summary>
        /// userId is nullable, so callers may pass a Guid that was never set.
        /// </summary>
        Task<UserDto> GetPrincipalForGuid(int tenantId, Guid? userId);
        /// <summary>
        /// maxUsers defaults to -1, a value no count can take, so the caller can tell an unset cap
        /// from a given one.
        /// </summary>
        Task<IEnumerable<int>> GetAllUserIds(int tenantId, CancellationToken cancellationToken, int maxUsers = -1);
        Task<IEnumerable<ExternalUsers>> GetAllExternalUsers(int tenantId, PointUserSitePermissions sitePermissions, CancellationToken cancellationToken);

        /// <summary>
        /// Use only for cleanup.
        /// </summary>
        Task<IEnumerable<PrincipalInfo>> GetAllExternalUsersFromAAD(int tenantId, CancellationToken cancellationToken = default);
        Task<IEnumerable<UserInfo>> GetSiteCollectionExternalUsersAsync(int tenantId, int connectedSiteId, CancellationToken cancellationToken);
        /// <summary>
        /// siteRoleSPID is optional and defaults to null, so callers that do not filter by site
        /// role can leave it out.
        /// </summary>
        Task<IEnumerable<UserPermissionAssignment>> GetUserPermissionAssignments(int tenantId, FilterValue<int> siteCollectionIds, int principalId, CancellationToken cancellationToken, List<int> siteRoleSPID = null);

        /// <summary>
        /// Batch form of the single-principal overload, with results keyed by principal id.
        /// Everyone access is included unless showPublicTeamsAccess is false.
        /// </summary>
        Task<Dictionary<int, List<UserPermissionAssignment>>> GetUserPermissionAssignments(int tenantId, FilterValue<int> siteCollectionIds, IEnumerable<int> principalId, CancellationToken cancellationToken, List<int> siteRoleSPID = null, bool showPublicTeamsAccess = true);

        Task<List<string>> GetUserRolesAsync(int principalId);
        Task<IEnumerable<PrincipalInRoleInfo>> GetUsersRolesAsync(int tenantId, List<int> principalIds);
        Task<UserDetailsGridData> GetUserDetailsDataAsync(int principalId, CancellationToken cancellationToken);
        Task<UserDto> GetUser(int principalId);
        Task<UserDto> GetPrincipalForUserName(int tenantId, string userName);
        Task<UserDto> GetPrincipalForExternalUserName(int tenantId, string userName);
        Task<IEnumerable<UserBasicData>> GetUsersManagedByPrincipal(int principalId);
        Task<UserOneDriveInfo> GetUserOneDriveInfoAsync(int userId, CancellationToken cancellationToken);
        /// <summary>
        /// For Users &amp; Groups.
        /// </summary>
        Task<IEnumerable<PrincipalInfo>> GetPrincipalsByLoginNames(int tenantId, List<string> loginNames);
        /// <summary>
        /// Keyed by the tenant and user Guids, not by database ids, unlike most members here.
        /// </summary>
        Task<bool> SetLastUserLoginTime(Guid tenantGuid, Guid userGuid, DateTime loginTime);
        /// <summary>
        /// principalIds is optional and defaults to null.
        /// </summary>
        Task<Dictionary<int, DateTime>> GetLastUserLoginTimes(List<int> principalIds = null);
        Task<Dictionary<int, int?>> GetManagerIdsForPrincipalIds(IEnumerable<int> principalIds);
        /// <summary>
        /// This method can be a performance concern because it calculates complex recursion queries, and gets resolved DB objects too.
        /// Increase the timeout in such cases.
        /// </summary>
        Task<List<PrincipalWithHierarchyInfo>> GetGroupMembers(int tenantDatabaseId, FilterValue<int> groupPrincipalIDs, FilterValue<int> principalTypeIDs,
            FilterValue<int> principalStatusIDs, CancellationToken cancellationToken, int maxDepth = 32);
        /// <summary>
        /// This method can be a performance concern because it calculates complex recursion queries, and gets resolved DB objects too.
        /// Increase the timeout in such cases.
        /// </summary>
        Task<List<PrincipalWithHierarchyInfo>> GetGroupOwners(int tenantDatabaseId, FilterValue<int> groupPrincipalIDs, FilterValue<int> principalTypeIDs,
            FilterValue<int> principalStatusIDs, CancellationToken cancellationToken = default, int maxDepth = 32);
        /// <summary>
        /// Members (or owners) of the given groups, expanding only nested groups of the containing type;
        /// ParentID tells which group a row came through.
        /// </summary>
        Task<List<PrincipalWithHierarchyInfo>> GetGroupMembers(int tenantDatabaseId, IEnumerable<int> parentIDs, CancellationToken cancellationToken, Enums.PrincipalTypeEnum containingPrincipalTypes);
        Task<List<PrincipalWithHierarchyInfo>> GetGroupOwners(int tenantDatabaseId, IEnumerable<int> parentIDs, CancellationToken cancellationToken, Enums.PrincipalTypeEnum containingPrincipalTypes);
        /// <summary>
        /// All users under the group at any depth; a row with no ParentID sits directly in the group.
        /// </summary>
        Task<List<PrincipalWithHierarchyInfo>> GetUsersInGroupDeepRecursive(int tenantDatabaseId, int groupPrincipalID, CancellationToken cancellationToken);
        /// <summary>
        /// Bottleneck method!
        /// </summary>
        Task<int?> GetSharePointGroupIDByName(int tenantId, int connectedSiteId, string loginName);
        Task<IEnumerable<GroupInfo>> GetGroupsByPrincipalIds(List<int> principalIds);
        Task DeleteSharePointGroup(int databaseId);
        Task<IEnumerable<GroupInfo>> GetSpecialSecurityGroups(int tenantId, CancellationToken cancellationToken);

        Task<List<PrincipalInfo>> GetAllPrincipals(int tenantDatabaseId, List<int> principalIds, CancellationToken cancellationToken = default);
        Task<IEnumerable<PrincipalUnifiedGroupMembership>> GetPrincipalUnifiedGroupMembershipsAsync(int principalId,
            CancellationToken cancellationToken);
        Task<IEnumerable<PrincipalUnifiedGroupMembership>> GetPrincipalUnifiedGroupOwnershipsAsync(int principalId,
            CancellationToken cancellationToken);

        Task<IEnumerable<PrincipalGroupMembership>> GetPrincipalGroupMemberships(int principalId,
            CancellationToken cancellationToken);
        Task<IEnumerable<PrincipalGroupMembership>> GetPrincipalGroupOwnerships(int principalId,
            CancellationToken cancellationToken);

        /// <summary>
        /// Inserts/merges given principals in the Db, enterprise object are not resolved to spObjects.
        /// Use with caution for actual EnsureUsers.
        /// </summary>
        Task<IEnumerable<PrincipalInfo>> EnsurePrincipals(int tenantId, IEnumerable<EnsurePrincipalTableTypeDTO> principals);
        Task RemovePrincipalRoleAssignmentsAsync(int connectedSiteCollectionId, Guid spObjectId, int principalId);
        /// <summary>
        /// 1) Does InsertSharePointUser on ConnectedSite.
        /// 2) Does InsertSharePointUser on SiteCollection.
        /// 3) Inserts Principal.
        /// Returns principal Db Id.
        /// </summary>
        Task<int> InsertPrincipal(int tenantId, PrincipalInfo principal);
        Task RemoveMemberFromGroupsAsync(int tenantId, int connectedSiteCollectionId, List<string> groupNames, int principalId, CancellationToken cancellationToken);

        Task AddMembersToGroupsAsync(int tenantId, int connectedSiteCollectionId, List<GroupNameMembershipDTO> groupNameMembership, CancellationToken cancellationToken);
        Task InsertPrincipalRoleAssignmentsAsync(int connectedSiteCollectionId, List<UpdateRoleAssignmentsDTO> addRoleAssignments, CancellationToken cancellationToken);
        Task RemoveUserFromSiteAdministratorsAsync(int connectedScDbId, int principalID);

        /// <summary>
        /// Description from docs: Returns the 'RequireUserLoginToAccessContent' property from the SPWeb for the specified SharePointObjectID.
        /// API property: Microsoft.SharePoint.Client.SharingLinkSettings.RequireUserLoginToAccessContent
        /// </summary>
        /// <param name="id">DatabaseId.</param>
        Task<int> GetSpecificSharingLinkSetting(int id);

        /// <summary>
        /// Synchronous, unlike most members of this interface, so it blocks the calling thread
        /// while it runs.
        /// </summary>
        bool ArePrincipalsFromTenant(IEnumerable<int> principalIds, int tenantId);

        Task SetUserSignIn(int userId, bool signInEnabled);
        Task SetLastUserAADLogins(int tenantId, IEnumerable<SimplePrincipalTypeDTO> logins, CancellationToken cancellationToken);
        Task<IEnumerable<SharePointGroupPermissionMetaData>> GetSharePointGroupsPermissionMetaData(int tenantId, IEnumerable<int> siteIds);

        /// <summary>
        /// Gets all User information that are part of the given Security groups.
        /// </summary>
        /// <param name="secGroupIds">Azure Object Ids</param>
        Task<IEnumerable<SecurityGroupUserInfo>> GetSecurityGroupsPrincipals(int tenantId, IEnumerable<Guid> secGroupIds);

        /// <summary>
        /// Gets all User information that are part of the given Security groups.
        /// </summary>
        Task<IEnumerable<SecurityGroupUserInfo>> GetSecurityGroupsPrincipalsByPrincipalId(int tenantId,
                                                                                          List<int> securityGroupIds);

        /// <summary>
        /// The caller supplies the deletion time. SetPrincipalIsRestored is the matching reverse
        /// call.
        /// </summary>
        Task SetPrincipalIsDeleted(int principalId, DateTime deletedDateTime);
        Task SetPrincipalIsRestored(int principalId);
    }

}
