/*
 * Declares data access for a tenant's unified groups, their teams and team channels, and the
 * owners and members of those groups. Tenant-wide reads take a tenant id together with a
 * PointUserGroupPermissions value. Lookups by connected site id come in synchronous and
 * asynchronous forms, for one id or for many. Membership and ownership changes take two database
 * ids: the id of the group's members or owners principal, and the id of the principal being added
 * or removed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.MicrosoftGraph.ModelDTO;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Group;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;

namespace MivaVex.SecurityManager.Base.Interfaces.Repositories
{
    public interface IUnifiedGroupsRepository
    {
        /// <summary>
        /// The cancellation token has a default, so callers may leave it out. The result is a List,
        /// so callers can index into it.
        /// </summary>
        Task<List<UnifiedGroupData>> GetUnifiedGroupsByTenantIdAsync(int tenantId, PointUserGroupPermissions groupPermissions,
            System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Matches groups by Guid rather than by database id, and takes no cancellation token.
        /// </summary>
        Task<List<UnifiedGroupData>> GetUnifiedGroupByGroupIdsAsync(int tenantId, IEnumerable<Guid> groupGuids);

        /// <summary>
        /// Matches teams by audit team Guids passed as strings. Here the token has no default, so
        /// callers must pass one.
        /// </summary>
        Task<List<UnifiedGroupData>> GetTeamsByAuditTeamGuids(int tenantId, IEnumerable<string> auditTeamGuids,
            System.Threading.CancellationToken cancellationToken);

        Task<UnifiedGroupData> GetUnifiedGroupByIdAsync(int groupId, CancellationToken cancellationToken = default);

        /// <summary>
        /// The groups of the tenant that the user of the security context may see, as list rows.
        /// </summary>
        Task<IEnumerable<GroupListInfo>> GetGroupsForListAsync(int tenantId, IPointSecurityContext pointSecurityContext);

        /// <summary>
        /// The int? result of this member and the Guid? result of the next one let a null stand for
        /// no value.
        /// </summary>
        int? GetUnifiedGroupIdByConnectedSiteId(int connectedSiteId);
        Guid? GetUnifiedGroupObjectIdByConnectedSiteId(int connectedScDbId);
        Task<UnifiedGroupData> GetUnifiedGroupByConnectedSiteIdAsync(int connectedScDbId);
        /// <summary>
        /// The batch forms take a sequence of connected site ids and return one sequence, so a
        /// single call covers many sites.
        /// </summary>
        IEnumerable<UnifiedGroupData> GetUnifiedGroupByConnectedSiteId(IEnumerable<int> connectedSiteId);
        Task<IEnumerable<UnifiedGroupData>> GetUnifiedGroupByConnectedSiteIdAsync(IEnumerable<int> connectedSiteId);

        Task<IEnumerable<UnifiedGroupMembershipInfo>> GetUnifiedGroupMembershipsAsync(int tenantId,
            PointUserGroupPermissions groupPermissions, System.Threading.CancellationToken cancellationToken);

        Task<IEnumerable<UnifiedGroupOverviewData>> GetUnifiedGroupsOverviewData(int tenantId,
            PointUserGroupPermissions groupPermissions, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// The first argument of each of these four calls is the members or owners group principal
        /// id, not the unified group id. The second is the database id of the principal.
        /// </summary>
        Task RemoveGroupMembership(int membersGroupPrincipalId, int principalDatabaseId);
        Task RemoveGroupOwnership(int ownersGroupPrincipalId, int principalDatabaseId);
        Task AddGroupOwner(int ownersGroupPrincipalId, int principalDatabaseId);
        Task AddGroupMember(int membersGroupPrincipalId, int principalDatabaseId);
        Task<UnifiedGroupData> GetUnifiedGroupByIdTeamGuid(string teamGuid);

        Task<List<UnifiedGroupData>> GetTeamsByTenantIdAsync(int tenantId, PointUserGroupPermissions groupPermissions,
            CancellationToken cancellationToken);

        Task<IEnumerable<RepositoryDataTypes.Principal.UnifiedGroupOwnerDTO>> GetGroupOwner(PointUserGroupPermissions groupPermissions, CancellationToken cancellationToken = default);
        Task<IEnumerable<DTO.Principal.PeoplePickerPrincipalDTO>> GetPeoplePickerMappedGroupOwners(PointUserGroupPermissions groupPermissions, CancellationToken cancellationToken = default);

        Task<List<TeamChannelData>> GetTeamChannelDataByGroupIdAsync(int groupId,
            System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// siteState defaults to Alive, so callers get only alive sites unless they pass another
        /// state.
        /// </summary>
        Task<List<TeamChannelData>> GetTeamPrivateChannelDataAsync(int tenantId, PointUserGroupPermissions groupPermissions,
            System.Threading.CancellationToken cancellationToken, Enums.SiteStateEnum siteState = Enums.SiteStateEnum.Alive);

        Task<List<TeamChannelData>> GetTeamChannelDataByChannelIdsAsync(IEnumerable<string> channelIds,
            System.Threading.CancellationToken cancellationToken);

        Task<Dictionary<int, TeamChannelCount>> GetTeamChannelCountLookup(CancellationToken cancellationToken);

        /// <summary>
        /// Stores a SharePoint folder Guid against the channel's database id. The bool reports the
        /// outcome.
        /// </summary>
        Task<bool> SaveChannelFolder(int channelDbId, Guid folderSpId);

        Task<TeamChannelData> GetTeamChannelDataAsync(int channelDbId, CancellationToken cancellationToken = default);

        Task<TeamChannelData> GetTeamPrivateChannelDataBySiteCollectionIdAsync(int siteCollectionId,
            CancellationToken cancellationToken);

        bool AreGroupsFromTenant(IEnumerable<int> groupIds, int tenantId);
    }
}
