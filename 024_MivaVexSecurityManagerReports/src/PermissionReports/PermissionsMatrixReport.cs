/*
 * Builds a table report of who holds which permission on selected SharePoint objects, as a tree
 * under an empty root node. GetHierarchyPermissionsTree reads the tenant from the current filters
 * and loads its unified groups into a checker. It then works out the selected object IDs and site
 * IDs, fetches the mapped object structure, and asks getBuilder to gather role assignments, site
 * administrators, group members, group owners, site infos and a full-control map. These are handed
 * to a PermissionMatrixReportBuilder, which adds one subtree per selected top-level object. The
 * checker must be stored before getBuilder runs, because getBuilder passes that field to the
 * builder; the builder's permission level map is read only after every subtree is built.
 */
using AutoMapper;
using Newtonsoft.Json.Linq;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.HierarchyTreeViewModels;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Business.Utilities.Extensions;
using MivaVex.SecurityManager.Reports.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PrincipalWithHierarchyInfo = MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy.PrincipalWithHierarchyInfo;

namespace MivaVex.SecurityManager.Reports.PermissionReports
{
    /// <summary>
    /// Report whose tree comes from the GetHierarchyPermissionsTree override; the lookup helpers
    /// are protected, and getBuilder and getFilterValues are virtual, so a derived report can reuse
    /// or replace them.
    /// </summary>
    public class PermissionsMatrixReport: HierarchyReportBase
    {
        protected readonly ISiteService _siteService;
        protected readonly IPrincipalRepository _principalRepository;
        protected readonly IUnifiedGroupsRepository _unifiedGroupsRepository;

        /// <summary>
        /// When setFilters is false, none of the seven filters below are registered, so a derived
        /// report can register its own set while keeping the same dependencies.
        /// </summary>
        public PermissionsMatrixReport(ISiteService siteService, ITenantRepository tenantRepository,
            IPrincipalRepository principalRepository, ISitesRepository sitesRepository,
            ISharePointObjectsRepository sharePointObjectsRepository, IUnifiedGroupsRepository unifiedGroupsRepository,
            IMapper mapper, bool setFilters = true)
            : base(tenantRepository, sitesRepository, sharePointObjectsRepository, mapper)
        {
            _siteService = siteService;
            _principalRepository = principalRepository;
            _unifiedGroupsRepository = unifiedGroupsRepository;

            ReportSettings.ControlType = ReportControlTypeEnum.Table;

            if (setFilters)
            {
                registerFilter(BuiltinFilters.SharePointObjectsFilter);
                registerFilter(BuiltinFilters.UserSelectionFilter);
                registerFilter(BuiltinFilters.LicenseStatusSimpleFilter);
                registerFilter(BuiltinFilters.SignInStatusFilter);
                registerFilter(BuiltinFilters.UniquePermissionSelectionFilter);
                registerFilter(BuiltinFilters.ContentLevelDisplayFilter);
                registerFilter(BuiltinFilters.SecurityGroupMembersVisibilityFilter);
            }
        }

        /// <summary>
        /// Adds defaults for three filters: show the current selection, and the value 1 for the
        /// unique-permission and security-group-member filters; getBuilder turns a
        /// unique-permission value of 1 into a true flag for the builder.
        /// </summary>
        protected override IFilters setFilterValues(IFilters originalFilters)
        {
            originalFilters.AddDefaultFilterValue(BuiltinFilters.ContentLevelDisplayFilter,
                new FilterValue<ContentLevelDisplayEnum>(ContentLevelDisplayEnum.CurrentSelection));

            originalFilters.AddDefaultFilterValue(BuiltinFilters.UniquePermissionSelectionFilter, new FilterValue<int>(1));
            originalFilters.AddDefaultFilterValue(BuiltinFilters.SecurityGroupMembersVisibilityFilter, new FilterValue<int>(1));

            return originalFilters;
        }

        protected override async Task<FlatTreeListData> GetHierarchyPermissionsTree()
        {
            var root = new ObjectHierarchyTreeViewModel();

            // Only the first tenant value is used; if the filter holds none, FirstOrDefault yields
            // 0.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter)
                .FirstOrDefault();
            var unifiedGroups = await _unifiedGroupsRepository.GetUnifiedGroupsByTenantIdAsync(tenantId, PointUserGroupPermissions.GetGlobalReadPermissions(), _cancellationToken);
            _unifiedGroupPrincipalChecker = new UnifiedGroupsChecker(unifiedGroups);

            // getFilterValues fills whichever of the two lists is empty from the other, so both
            // are normally populated here.
            var (selectedObjectIds, siteIds) = await getFilterValues(tenantId);
            var contentDisplayLevel = _currentFilters.GetFilterValue<ContentLevelDisplayEnum>(BuiltinFilters.ContentLevelDisplayFilter)
                .FirstOrDefault();

            var sharePointObjectsMappings = await getMappedSharePointStructure(tenantId, siteIds, selectedObjectIds, contentDisplayLevel);

            List<SharePointObjectNode> rootObjects;
            // Key -1 holds the top-level objects of the mapping; if that key is absent or its list
            // is empty, the empty root is returned and no builder is created.
            if (!sharePointObjectsMappings.TryGetValue(-1, out rootObjects) || rootObjects?.Any() == false)
            {
                return root;
            }

            var builder = await getBuilder(tenantId, siteIds, sharePointObjectsMappings);

            // Top-level objects that are not among the selected IDs get no subtree.
            var rootNodes = rootObjects.Where(x => selectedObjectIds.Contains(x.ID));
            foreach (var rootNode in rootNodes)
            {
                builder.BuildPermissionsMatrixNodeTree(root, rootNode);
            }

            // Read after the loop so the map holds the levels gathered from every subtree that was
            // built.
            _permissionLevelMap = builder.PermissionLevelMap;
            return root;
        }

        /// <summary>
        /// Gathers every lookup the builder needs, in order: scopes, role assignments, site data
        /// and admins, then group IDs and their members and owners.
        /// </summary>
        protected virtual async Task<PermissionMatrixReportBuilder> getBuilder(int tenantId, List<int> siteIds,
            Dictionary<int, List<SharePointObjectNode>> sharePointObjectsMappings)
        {
            // Several objects can share one permission scope; the set keeps each scope ID once.
            var scopeIds = getScopeIdsFromMappings(sharePointObjectsMappings);

            var roleAssignments = new List<SpObjectPermission>();
            var allSelectedFilter = new FilterValue<int> { IsAllSelected = true };
            // With no scopes, the repository is not called and the role assignment list stays
            // empty.
            if (scopeIds.Any())
            {
                // Apart from the scope IDs, every criterion passed here is an all-selected filter,
                // so assignments are not narrowed by principal or status.
                roleAssignments = (await SharePointObjectsRepository.GetRoleAssignmentsForScopeIdsAsync(tenantId, scopeIds.ToArray(),
                    allSelectedFilter, allSelectedFilter, getAccountEnabledFilterValue(), allSelectedFilter, _cancellationToken)).ToList();
            }

            // Only the first site's full-control map is fetched; with an empty site list,
            // FirstOrDefault passes 0.
            var fullControlPermissionMap = await _siteService.GetFullControlPermissionMapForSiteId(siteIds.FirstOrDefault());
            var siteInfosById = await SitesRepository.GetBasicSiteInfosByIdAsync(tenantId, _cancellationToken, siteIds);
            // A null accountEnabled is passed, so administrators are not narrowed by account state
            // here.
            var siteAdminLookup = await createSiteAdminsLookup(tenantId, new FilterValue<int>(siteIds), null);

            // groupIds comes back holding every non-user principal found in the role assignments.
            var roleAssignmentMappings = createRoleAssignmentMap(scopeIds, roleAssignments, out var groupIds);
            // Admin groups are merged in so that their members and owners are loaded too, even
            // when the group holds no role assignment on a scope.
            groupIds = addSecurityGroupsToGroupIds(siteAdminLookup, groupIds);
            var groupMembersLookup = await createGroupMembersLookup(tenantId, allSelectedFilter, getAccountEnabledFilterValue(), groupIds);

            // The owners lookup is awaited inline, before the constructor runs; the last flag is
            // true only when the unique-permission filter's first value is exactly 1.
            return new PermissionMatrixReportBuilder(await createGroupOwnersLookup(tenantId, allSelectedFilter, getAccountEnabledFilterValue(), groupIds),
                groupMembersLookup, roleAssignmentMappings, siteAdminLookup, sharePointObjectsMappings, siteInfosById, fullControlPermissionMap,
                _unifiedGroupPrincipalChecker, ReportType, mapper,
                _currentFilters.GetFilterValue<int>(BuiltinFilters.UniquePermissionSelectionFilter).FirstOrDefault() == 1, _currentFilters);
        }

        /// <summary>
        /// Returns a new all-selected filter on each call, so callers never share one instance.
        /// </summary>
        protected FilterValue<int> getAccountEnabledFilterValue()
        {
            return new FilterValue<int> { IsAllSelected = true };
        }

        /// <summary>
        /// Example: three nodes in scopes 10, 10 and 12 give the set {10, 12}.
        /// </summary>
        protected HashSet<int> getScopeIdsFromMappings(Dictionary<int, List<SharePointObjectNode>> sharePointObjectsMappings)
        {
            var scopeIds = new HashSet<int>();
            foreach (var nodes in sharePointObjectsMappings)
            {
                foreach (var node in nodes.Value)
                {
                    scopeIds.Add(node.PermissionScopeID);
                }
            }

            return scopeIds;
        }

        /// <summary>
        /// Groups the members returned for groupIds by their ParentID, which serves as the key;
        /// members without a ParentID are dropped.
        /// </summary>
        protected async Task<Dictionary<int, HashSet<PrincipalWithHierarchyInfo>>> createGroupMembersLookup(int tenantId, FilterValue<int> principalIds,
            FilterValue<int> principalStatusIds, HashSet<int> groupIds)
        {
            var groupMembersLookup = new Dictionary<int, HashSet<PrincipalWithHierarchyInfo>>();
            var groupMembers = await _principalRepository.GetGroupMembers(tenantId, groupIds.ToArray(), principalIds, principalStatusIds, _cancellationToken, 32);
            foreach (var member in groupMembers)
            {
                if (!member.ParentID.HasValue)
                {
                    continue;
                }

                if (!groupMembersLookup.ContainsKey(member.ParentID.Value))
                {
                    groupMembersLookup[member.ParentID.Value] = new HashSet<PrincipalWithHierarchyInfo>();
                }

                groupMembersLookup[member.ParentID.Value].Add(member);
            }

            return groupMembersLookup;
        }

        /// <summary>
        /// Same grouping as the members lookup, but over the repository's group owners, keyed by
        /// ParentID; owners without a ParentID are dropped.
        /// </summary>
        protected async Task<Dictionary<int, HashSet<PrincipalWithHierarchyInfo>>> createGroupOwnersLookup(int tenantId,
            FilterValue<int> principalIds, FilterValue<int> principalStatusIds, HashSet<int> groupIds)
        {
            var groupOwnersLookup = new Dictionary<int, HashSet<PrincipalWithHierarchyInfo>>();
            var groupOwners = await _principalRepository.GetGroupOwners(tenantId, groupIds.ToArray(), principalIds, principalStatusIds,
                _cancellationToken, 32);
            foreach (var owner in groupOwners)
            {
                if (!owner.ParentID.HasValue)
                {
                    continue;
                }

                if (!groupOwnersLookup.ContainsKey(owner.ParentID.Value))
                {
                    groupOwnersLookup[owner.ParentID.Value] = new HashSet<PrincipalWithHierarchyInfo>();
                }

                groupOwnersLookup[owner.ParentID.Value].Add(owner);
            }

            return groupOwnersLookup;
        }

        /// <summary>
        /// Keys administrators by site collection; entries with SiteCollectionID 0, the int
        /// default, are skipped.
        /// </summary>
        protected async Task<Dictionary<int, HashSet<SiteCollectionAdministratorInfo>>> createSiteAdminsLookup(int tenantId,
            FilterValue<int> siteCollectionIds, bool? accountEnabled)
        {
            var siteAdminsLookup = new Dictionary<int, HashSet<SiteCollectionAdministratorInfo>>();
            var siteAdmins = await SitesRepository.GetAdministrators(tenantId, siteCollectionIds, accountEnabled, _cancellationToken);
            foreach (var siteAdmin in siteAdmins)
            {
                if (siteAdmin.SiteCollectionID == default(int))
                {
                    continue;
                }

                if (!siteAdminsLookup.ContainsKey(siteAdmin.SiteCollectionID))
                {
                    siteAdminsLookup[siteAdmin.SiteCollectionID] = new HashSet<SiteCollectionAdministratorInfo>();
                }

                siteAdminsLookup[siteAdmin.SiteCollectionID].Add(siteAdmin);
            }

            return siteAdminsLookup;
        }

        // add security group assignments to determine whether the group is assigned to scope or just the users in the group (in the case of inheritance validation)
        protected HashSet<int> addSecurityGroupsToGroupIds(Dictionary<int, HashSet<SiteCollectionAdministratorInfo>> siteAdmins,
            HashSet<int> groupIds)
        {
            // Only AAD group types and SharePoint groups are taken; user administrators are
            // ignored. Example: groupIds {5} plus admin group 9 gives {5, 9}, and a repeated ID is
            // kept once by the union and set.
            var securityGroupAssignments = siteAdmins.SelectMany(d => d.Value)
                .Where(v => v.PrincipalType.IsAadGroupType() || v.PrincipalType == PrincipalTypeEnum.SharePointGroup);

            return new HashSet<int>(groupIds.Union(securityGroupAssignments.Select(sg => sg.PrincipalID)));
        }

        protected Dictionary<int, List<SpObjectPermission>> createRoleAssignmentMap(HashSet<int> scopeIds, List<SpObjectPermission> roleAssignments,
            out HashSet<int> groupIds)
        {
            // Capacity is preset to the scope count, since there is at most one entry per scope
            // that returned assignments.
            var roleAssignmentMappings = new Dictionary<int, List<SpObjectPermission>>(scopeIds.Count);
            groupIds = new HashSet<int>();

            foreach (var roleAssignment in roleAssignments)
            {
                // Scopes with no assignments get no key, so readers of this map must handle a
                // missing scope.
                if (!roleAssignmentMappings.ContainsKey(roleAssignment.ScopeID))
                {
                    roleAssignmentMappings[roleAssignment.ScopeID] = new List<SpObjectPermission> { roleAssignment };
                }
                else
                {
                    roleAssignmentMappings[roleAssignment.ScopeID].Add(roleAssignment);
                }

                // Any principal type other than User counts as a group here, so it is included
                // when members and owners are loaded.
                if (roleAssignment.PrincipalTypeID != (int)PrincipalTypeEnum.User)
                {
                    groupIds.Add(roleAssignment.PrincipalID);
                }
            }

            return roleAssignmentMappings;
        }

        /// <summary>
        /// Returns (selected object IDs, site IDs), deriving an empty list from the other one
        /// through the sites repository.
        /// </summary>
        protected virtual async Task<Tuple<List<int>, List<int>>> getFilterValues(int tenantId)
        {
            var selectedObjectIds = _currentFilters.GetFilterValue<int>(BuiltinFilters.SharePointObjectsFilter).ToList();
            ReportThrottlingStateEnum throttlingState;
            // The site list may be cut short by throttling; the state reported with it is recorded
            // next.
            var siteIds = (List<int>)_currentFilters.GetThrottledFilterValue<int>(BuiltinFilters.SiteCollectionsFilter, out throttlingState);
            markAsThrottled(throttlingState);

            // Example: no objects chosen but sites [3] selected gives the object IDs belonging to
            // site 3.
            if (selectedObjectIds.Count < 1)
            {
                selectedObjectIds = await SitesRepository.GetSharePointObjectIdsFromSiteIds(tenantId, siteIds, _cancellationToken);
            }

            // Runs after the object step, so if only objects were chosen, the sites are derived
            // from them.
            if (siteIds.Count < 1)
            {
                siteIds = await SitesRepository.GetSiteIdsFromSharePointObjectIds(tenantId, selectedObjectIds, _cancellationToken);
            }

            // If both filters were empty, both lists come back from lookups on empty input, and
            // GetHierarchyPermissionsTree builds no subtree for any object whose ID is missing
            // here.
            return new Tuple<List<int>, List<int>>(selectedObjectIds, siteIds);
        }
    }
}
