using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Cleanup;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy;

namespace MivaVex.SecurityManager.Base.Interfaces.Repositories
{
    /// <summary>
    /// Repository for stored report filters, sharing link reports, orphaned users, groups and
    /// sites, and flattened group hierarchies.
    /// </summary>
    public interface IReportRepository
    {
        /// <summary>
        /// A filter is stored under its hash string. This checks for a stored hash before
        /// EnsureFiltersHashValue stores filterJson under it.
        /// </summary>
        Task<bool> FilterHashExists(string filterHashValue);
        Task<string> GetFilterValuesByHash(string filterHashValue);
        Task EnsureFiltersHashValue(string filterHashValue, string filterJson);

        /// <summary>
        /// rootObjectsIds is an IList here, while the matching sharing-links overload takes a List.
        /// </summary>
        Task<IEnumerable<SharingLinksData>> GetAnonymousAccessLinksForDescendants(int tenantId, IList<int> rootObjectsIds, CancellationToken cancellationToken);
        Task<int> GetNumberOfAnonymousLinksOnSiteAsync(int connectedSiteId, CancellationToken cancellationToken);
        /// <summary>
        /// linkTypes is optional and defaults to null, so callers can leave it out when they do not
        /// filter by link type.
        /// </summary>
        Task<IEnumerable<SharingLinksData>> GetSharingAccessLinksForDescendants(int tenantId, List<int> rootObjectsIds, CancellationToken cancellationToken = default, List<int> linkTypes = null);
        Task<IEnumerable<SharingLinksData>> GetSharingAccessLinksOnSites(int tenantId, List<int> connectedSiteIds, CancellationToken cancellationToken, List<int> linkTypes = null);
        Task<IEnumerable<OrphanedUserData>> GetOrphanedUsers(int tenantId, PointUserSitePermissions sitePermissions, CancellationToken cancellationToken);
        Task<IEnumerable<OrphanedGroupData>> GetOrphanedGroups(int tenantId, PointUserGroupPermissions groupPermissions, CancellationToken cancellationToken);
        Task<int> GetNumberOfAnonymousLinksOnTenant(int tenantId, CancellationToken cancellationToken);
        Task<int> GetNumberOfAnonymousLinksOnSitesAsync(int tenantId, List<int> connectedSiteIds, CancellationToken cancellationToken);
        Task<IEnumerable<OrphanedSiteData>> GetOrphanedSites(int tenantId, PointUserSitePermissions sitePermissions, CancellationToken cancellationToken);

        /// <summary>
        /// This method can be a performance concern because it calculates complex recursion queries, and gets resolved DB objects too.
        /// Increase the timeout in such cases. Use with parameterization for cleanup job with the lowest value possible (0 to 1).
        /// </summary>
        Task<List<GroupPermissionAssignments>> GetFlattenedGroupOwnersBasicInfo(int tenantDatabaseId, FilterValue<int> groupPrincipalIDs, FilterValue<int> userPrincipalIDs,
            bool filterOnlyUserPermissions, CancellationToken cancellationToken, int maxDepth = 32);
        /// <summary>
        /// This method can be a performance concern because it calculates complex recursion queries, and gets resolved DB objects too.
        /// Increase the timeout in such cases. Use with parameterization for cleanup job with the lowest value possible (0 to 1).
        /// </summary>
        Task<List<GroupPermissionAssignments>> GetFlattenedGroupMembersBasicInfo(int tenantDatabaseId, FilterValue<int> groupPrincipalIDs, FilterValue<int> userPrincipalIDs,
            bool filterOnlyUserPermissions, CancellationToken cancellationToken, int maxDepth = 32);
    }
}
