/*
 * Declares the data-access contract for a tenant's SharePoint objects. It covers loading object
 * trees and mapped structures, reading and changing role assignments and permission inheritance,
 * removing sharing links, and resolving objects by database id or Guid. Most members are async and
 * take a CancellationToken. The tree-walking members take a mapper delegate, so each caller
 * chooses the node type it gets back.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.Enums.Filters;
using System;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;

namespace MivaVex.SecurityManager.Base.Interfaces.Repositories
{
    public interface ISharePointObjectsRepository
    {
        /// <summary>
        /// Returns one list of nodes per int key; level selects which content levels are included.
        /// </summary>
        Task<Dictionary<int, List<SharePointObjectNode>>> GetMappedStructureAsync(int tenantId, List<int> sharePointObjectsId, ContentLevelDisplayEnum level, CancellationToken cancellationToken);

        /// <summary>
        /// Will return roots individually, but 1 query to SQL will be used.
        /// So, for initial comparation the returned value is counted.
        /// </summary>
        Task<IEnumerable<SharePointObjectNode>> GetStructureAsync(int tenantId, List<int> rootObjectIds, ContentLevelDisplayEnum contentLevels, CancellationToken cancellationToken, int levels = 32);
        /// <summary>
        /// Keyed like GetMappedStructureAsync, but it takes site ids and is named for items with
        /// unique permissions.
        /// </summary>
        Task<Dictionary<int, List<SharePointObjectNode>>> GetOnlyUniqueItemsMappedStructureAsync(int tenantId, List<int> siteIds, ContentLevelDisplayEnum contentLevels, CancellationToken cancellationToken);


        /// <summary>
        /// Returns a named tuple that pairs the effective roles with a flag saying whether the
        /// object's permissions are inherited.
        /// </summary>
        Task<(IEnumerable<SpObjectPermission> EffectiveRoles, bool IsPermissionInherited)> GetObjectPermissionsAsync(
            int tenantId, int spObjectId, CancellationToken cancellationToken);
        /// <summary>
        /// Each FilterValue narrows the result on one axis: scope, principal, principal type,
        /// principal status or permission level. The token has a default, so callers may omit it.
        /// </summary>
        Task<IEnumerable<SpObjectPermission>> GetRoleAssignmentsForScopeIdsAsync(int tenantId, FilterValue<int> scopeIds,
            FilterValue<int> principalIDs, FilterValue<int> principalTypeIDs, FilterValue<int> principalStatusIDs,
            FilterValue<int> permissionLevelIDs, CancellationToken cancellationToken = default);

        /// <summary>
        /// Add, edit and remove share one shape: the object's database id, one principal id and the
        /// SharePoint role ids to apply.
        /// </summary>
        Task AddRoleAssigments(int sharePointObjectId, int principalId, List<int> roleSpIds);
        Task EditRoleAssignments(int sharePointObjectId, int principalId, List<int> roleSpIds);
        Task RemoveRoleAssignments(int sharePointObjectId, int principalId, List<int> roleSpIds);
        Task DeleteUserFromSiteAsync(int siteID, int principalId);
        Task<IEnumerable<int>> GetOrderedSharePointSiteRoleIds(int tenantId, CancellationToken cancellationToken);

        /// <summary>
        /// Remember to call Cube update.
        /// </summary>
        Task UpdatePermissionInheritance(int tenantId, List<int> databaseIds, bool isBreak);

        /// <summary>
        /// associatedSharePointGroupID is nullable, so a link with no associated group is passed as
        /// null.
        /// </summary>
        Task RemoveSharingLinkAsync(int connectedSiteId, int spObjectID, int linkTypeID, int? associatedSharePointGroupID);
        /// <summary>
        /// Generic over the returned node: the mapper turns each SpObjectNodeExtended into T, which
        /// must derive from BaseSpObjectTreeNode. The parent id may be null, and includeParent
        /// defaults to false.
        /// </summary>
        List<T> GetSpObjectChildren<T>(int? parentSpObjectDatabaseId, Func<SpObjectNodeExtended, T> mapperFunction, CancellationToken cancellationToken, bool includeParent = false) where T : BaseSpObjectTreeNode;
        /// <summary>
        /// Same shape as GetSpObjectChildren, but the mapper receives a SharePointObjectNode
        /// instead.
        /// </summary>
        List<T> GetSpObjectChildrenForAnalytics<T>(int? parentSpObjectDatabaseId, Func<SharePointObjectNode, T> mapperFunction, CancellationToken cancellationToken, bool includeParent = false) where T : BaseSpObjectTreeNode;
        Task<IEnumerable<SpObjectNodeExtended>> GetChildrenObjects(int parentSpObjectDatabaseId);
        /// <summary>
        /// The single-id overload takes a nullable id and returns SharePointObjectInfo, while the
        /// batch overload returns a list of SharePointObjectData.
        /// </summary>
        Task<SharePointObjectInfo> GetSharePointObjectByIdAsync(int? id, CancellationToken cancellationToken = default);
        Task<List<SharePointObjectData>> GetSharePointObjectByIdAsync(IEnumerable<int> ids, CancellationToken cancellationToken);
        /// <summary>
        /// Each Guid comes paired with the connected site id it is looked up under.
        /// </summary>
        Task<List<SharePointObjectData>> GetSharePointObjectsByGuidAsync(
            IEnumerable<(int ConnectedSiteId, Guid SharePointObjectGuid)> objectIdentifiers, CancellationToken cancellationToken);

        /// <summary>
        /// Returns null, if Site Collection or these permissions are no longer in PointSCSM.
        /// </summary>
        Task<string> GetSiteDrillPathFromSpObjectDatabaseIdAsync(int databaseId, CancellationToken cancellationToken = default);
        /// <summary>
        /// Returns null, if Site Collection or these permissions are no longer in PointSCSM.
        /// </summary>
        Task<IEnumerable<SharePointObjectNode>> GetPathFromSiteCollection(int databaseID, CancellationToken cancellationToken = default);
        /// <summary>
        /// Scoped to a connected site and not cancellable, unlike GetSharePointObjectDbId, which
        /// resolves a Guid within a tenant.
        /// </summary>
        Task<int> GetSharePointObjectIDBySPGuidConnectedSiteIdAsync(int connectedSiteId, Guid spGuid);
        Task<int> GetFileCountInStructureAsync(int spObjectId, CancellationToken cancellationToken);
        Task<int> GetFileCountForEntireSiteAsync(int siteId, CancellationToken cancellationToken);
        Task<int> GetSharePointObjectDbId(int tenantId, Guid sharePointObjectGuid, CancellationToken cancellationToken);
        Task<int> GetNumberOfObjectsWithUniquePermissionsOnSiteAsync(int connectedSiteId, CancellationToken cancellationToken);
        /// <summary>
        /// Synchronous, unlike most members here; it answers with a single bool for the whole set
        /// of ids against one tenant.
        /// </summary>
        bool AreSpObjectsFromTenant(IEnumerable<int> spObjectIds, int tenantId);

        /// <summary>
        /// Returns a dictionary containing object ids with a list of roles.
        /// </summary>
        Task<Dictionary<int, List<string>>> GetUsersWithAccessToSharePointObject(int tenantId, IEnumerable<int> objectIds, CancellationToken cancellationToken);
    }
}
