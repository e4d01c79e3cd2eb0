/*
 * Builds a compact permissions-matrix report for a permissions review, where each selected site
 * becomes several parallel trees under one root node. GetHierarchyPermissionsTree reads the
 * tenant, object and content-level filters and loads the mapped SharePoint structure. It then asks
 * getBuilder for a PermissionsReviewCompositeBuilder, which is kept in _builder. The composite
 * hands each site to sub-builders that differ only in which principals they filter out, and their
 * object counts become the report's additional data. One set of principal ids is passed to every
 * sub-builder, so ids one builder adds are visible to the builders that run after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Newtonsoft.Json.Linq;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.HierarchyTreeViewModels;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Utilities;
using static MivaVex.SecurityManager.Reports.Base.HierarchyReportBase;
using MivaVex.SecurityManager.Reports.PermissionReports;
using MivaVex.SecurityManager.Reports.Tasks;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.Tasks
{
    /// <summary>
    /// The report registers under the PermissionsReviewPermissionsMatrix type with the Permissions,
    /// SharePoint and PermissionsReview tags, so it is listed wherever any of those tags is used.
    /// </summary>
    [ReportDescriptor(ReportTypeEnum.PermissionsReviewPermissionsMatrix, "Permissions Matrix", "$Resources:Business,Reports.ReportDescription.PermissionsMatrix", ReportTagEnum.Permissions, ReportTagEnum.SharePoint, ReportTagEnum.PermissionsReview)]
    public class PermissionsReviewPermissionsMatrixCompactReport : PermissionsMatrixCompactReport
    {
        /// <summary>
        /// The field stays null until getBuilder runs, and only getBuilder assigns it.
        /// loadDataAndAdditionalDataInternal reads it afterwards to collect the per-tab counts.
        /// </summary>
        private PermissionsReviewCompositeBuilder _builder;

        /// <summary>
        /// Every dependency is passed straight to the base report, and setFilters is forwarded
        /// unchanged. The constructor adds no state of its own.
        /// </summary>
        public PermissionsReviewPermissionsMatrixCompactReport(ISiteService siteService,
            ITenantRepository tenantRepository,
            IPrincipalRepository principalRepository,
            ISitesRepository sitesRepository,
            ISharePointObjectsRepository sharePointObjectsRepository,
            IUnifiedGroupsRepository unifiedGroupsRepository,
            IMapper mapper,
            bool setFilters = true
        ) : base(
            siteService,
            tenantRepository,
            principalRepository,
            sitesRepository,
            sharePointObjectsRepository,
            unifiedGroupsRepository,
            mapper,
            setFilters
        )
        {
        }


        /// <summary>
        /// The data has to be loaded first, because _builder is only set while the hierarchy is
        /// being built. Reading AdditionalData before loadDataInternal would find it null.
        /// </summary>
        protected override async Task<(FlatTreeListData, object)> loadDataAndAdditionalDataInternal()
        {
            var data = await loadDataInternal();
            // If no builder was created, for example because no root objects were found, an empty
            // additional-data object is returned instead of null.
            var additionalData = _builder?.AdditionalData ?? new PermissionsReviewPermissionsMatrixAdditionalData();
            return (data, additionalData);
        }

        /// <summary>
        /// The dataType argument is ignored. Columns always come from
        /// PermissionsReviewExportHierarchyTreeViewModels, so export columns match the review view
        /// models whatever type the caller asks for.
        /// </summary>
        protected override List<ColumnDefinition> generateReportColumnDefinitions(Type dataType = null)
        {
            return generateHierarchyColumnDefinitions(typeof(PermissionsReviewExportHierarchyTreeViewModels));
        }

        /// <summary>
        /// MappedTree starts empty, so an early return still gives callers a root they can index by
        /// key without a null check.
        /// </summary>
        protected override async Task<FlatTreeListData> GetHierarchyPermissionsTree()
        {
            var root = new PermissionsReviewObjectHierarchyTreeViewModel() { MappedTree = new Dictionary<string, FlatTreeListData>() };

            // Only the first selected tenant is used. If several tenants are selected, the rest
            // are ignored.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();

            var allGroups = await _unifiedGroupsRepository.GetUnifiedGroupsByTenantIdAsync(tenantId, PointUserGroupPermissions.GetGlobalReadPermissions(), _cancellationToken);
            // The checker is rebuilt on every call from the tenant's unified groups. It is set
            // before getBuilder because the builders receive _unifiedGroupPrincipalChecker as a
            // constructor argument.
            _unifiedGroupPrincipalChecker = new UnifiedGroupsChecker(allGroups);


            (var selectedObjectIds, var siteIds) = await getFilterValues(tenantId);

            var contentLevelDisplayEnum = _currentFilters.GetFilterValue<ContentLevelDisplayEnum>(BuiltinFilters.ContentLevelDisplayFilter).FirstOrDefault();

            var sharePointObjectsMappings = await getMappedSharePointStructure(tenantId, siteIds, selectedObjectIds, contentLevelDisplayEnum);

            // Key -1 of the mapping holds the top-level objects. When that key is missing or its
            // list is empty, the empty root is returned and no builder is created.
            if (!sharePointObjectsMappings.TryGetValue(-1, out var rootObjects) || rootObjects?.Any() == false)
            {
                return root;
            }

            var builder = await getBuilder(tenantId, siteIds, sharePointObjectsMappings);

            // Only top-level objects whose ID was selected in the filter become subtrees. With
            // roots {10, 11, 12} and a selection of {11}, only site 11 is built.
            foreach (var site in rootObjects.Where(x => selectedObjectIds.Contains(x.ID)))
            {
                builder.BuildPermissionsMatrixNodeTree(root, site);
            }

            // The level map is read only after every site has been built, so it reflects entries
            // added while the trees were built, if the builders add any.
            _permissionLevelMap = builder.PermissionLevelMap;

            return root;
        }

        /// <summary>
        /// Builds every lookup the matrix needs, then chooses a composite. If a group is selected,
        /// its members and owners seed the shared principal set. Otherwise the classic-site
        /// constructor starts that set empty. Both composites receive the same lookups.
        /// </summary>
        protected override async Task<PermissionMatrixReportBuilder> getBuilder(int tenantId, List<int> siteIds, Dictionary<int, List<SharePointObjectNode>> sharePointObjectsMappings)
        {
            // Get role assignments once
            var roleAssignments = new List<SpObjectPermission>();
            // Scope ids come from the mapped objects themselves, so role assignments are fetched
            // only for objects in the report.
            var scopeIds = getScopeIdsFromMappings(sharePointObjectsMappings);
            var allSelectedFilter = new FilterValue<int> { IsAllSelected = true };
            // The repository is skipped when there are no scopes, and roleAssignments stays an
            // empty list.
            if (scopeIds.Any())
            {
                roleAssignments = (await SharePointObjectsRepository.GetRoleAssignmentsForScopeIdsAsync(tenantId, scopeIds.ToArray(), allSelectedFilter, allSelectedFilter, getAccountEnabledFilterValue(),
                    allSelectedFilter, _cancellationToken))
                    .ToList();
            }

            // Only the first site id is used for the full-control map. If siteIds is empty,
            // FirstOrDefault passes 0.
            var fullControlPermissionMap = await _siteService.GetFullControlPermissionMapForSiteId(siteIds.FirstOrDefault());
            var siteInfosById = await SitesRepository.GetBasicSiteInfosByIdAsync(tenantId, _cancellationToken, siteIds);
            var siteAdminLookup = await createSiteAdminsLookup(tenantId, new FilterValue<int>(siteIds), null);
            // createRoleAssignmentMap also returns, through the out parameter, the group ids found
            // in the assignments. Those ids decide which memberships are loaded next.
            var roleAssignmentMappings = createRoleAssignmentMap(scopeIds, roleAssignments, out var groupIds);
            // Security groups from the site-admin lookup are added before the membership lookups
            // are built, so members of admin groups can be expanded too.
            groupIds = addSecurityGroupsToGroupIds(siteAdminLookup, groupIds);

            var groupMembersLookup = await createGroupMembersLookup(tenantId, allSelectedFilter, getAccountEnabledFilterValue(), groupIds);
            var groupOwnersLookup = await createGroupOwnersLookup(tenantId, allSelectedFilter, getAccountEnabledFilterValue(), groupIds);

            // With a group selected, the report treats the site as group-connected and uses the
            // first constructor, which also creates the outside-the-group builder.
            if (_currentFilters.GetFilterValue<int>(BuiltinFilters.GroupsFilter).HasItemSelected)
            {
                var selectedGroupId = _currentFilters.GetFilterValue<int>(BuiltinFilters.GroupsFilter).FirstOrDefault();
                var selectedGroup = await _unifiedGroupsRepository.GetUnifiedGroupByIdAsync(selectedGroupId, _cancellationToken);
                if (selectedGroup == null)
                {
                    throw new ArgumentException("There is no group data for selected object");
                }
                // A HashSet removes duplicates: a principal who is both a member and an owner is
                // stored once. A group whose members or owners principal is missing from the
                // lookups adds nothing for that side.
                var selectedGroupMembers = new HashSet<int>();
                if (selectedGroup.MembersPrincipalID.HasValue)
                {
                    if (groupMembersLookup.ContainsKey(selectedGroup.MembersPrincipalID.Value))
                    {
                        selectedGroupMembers.AddRange(groupMembersLookup[selectedGroup.MembersPrincipalID.Value].Select(gm => gm.PrincipalID));
                    }
                }
                if (selectedGroup.OwnersPrincipalID.HasValue)
                {
                    if (groupOwnersLookup.ContainsKey(selectedGroup.OwnersPrincipalID.Value))
                    {
                        selectedGroupMembers.AddRange(groupOwnersLookup[selectedGroup.OwnersPrincipalID.Value].Select(go => go.PrincipalID));
                    }
                }

                // The first selected group's members and owners become the shared set. Users in it
                // are hidden by the outside-group and external builders.
                _builder = new PermissionsReviewCompositeBuilder(selectedGroupMembers, groupOwnersLookup, groupMembersLookup, roleAssignmentMappings, siteAdminLookup, sharePointObjectsMappings,
                    siteInfosById, fullControlPermissionMap, _unifiedGroupPrincipalChecker, ReportType, mapper,
                    _currentFilters.GetFilterValue<int>(BuiltinFilters.UniquePermissionSelectionFilter).FirstOrDefault() == 1, _currentFilters);
            }
            else
            {
                // Without a selected group the set starts empty. The classic-site builder fills it
                // with principals found on the root web while it builds.
                _builder = new PermissionsReviewCompositeBuilder(groupOwnersLookup, groupMembersLookup, roleAssignmentMappings, siteAdminLookup, sharePointObjectsMappings,
                    siteInfosById, fullControlPermissionMap, _unifiedGroupPrincipalChecker, ReportType, mapper,
                    _currentFilters.GetFilterValue<int>(BuiltinFilters.UniquePermissionSelectionFilter).FirstOrDefault() == 1, _currentFilters);
            }

            return _builder;
        }

        /// <summary>
        /// Sends one site through three or four sub-builders, each producing its own subtree under
        /// a fixed key. It keeps no tree state of its own.
        /// </summary>
        protected class PermissionsReviewCompositeBuilder : PermissionMatrixReportCompactBuilder
        {
            /// <summary>
            /// Builds the unfiltered allItems tree. In the classic case it is a
            /// PermissionsReviewClassicSiteBuilder, which also fills the shared principal set.
            /// </summary>
            private readonly PermissionsReviewPermissionMatrixReportCompactBuilder _allItemsBuilder;
            /// <summary>
            /// Set to true only by the constructor without selectedGroupMemberIds. It decides
            /// whether the outside-the-group builder exists, and so whether its key and count are
            /// produced.
            /// </summary>
            private readonly bool _isClassicSiteOrOneDrive;
            private PermissionsReviewPermissionMatrixReportCompactBuilder _usersOutsideGroupBuilder;
            private PermissionsReviewPermissionMatrixReportCompactBuilder _externalUsersBuilder;
            private PermissionsReviewPermissionMatrixReportCompactBuilder _anonymousLinkBuilder;

            /// <summary>
            /// Each count is the number of distinct non-root objects with unique permissions that
            /// showed at least one principal in that builder's tree. The outside-the-group count is
            /// null for classic sites because that builder was never created.
            /// </summary>
            public PermissionsReviewPermissionsMatrixAdditionalData AdditionalData =>
                new()
                {
                    AllSharedContentCount = _allItemsBuilder.VisibleSharePointObjectsCount,
                    SharedOutsideTheGroupCount = !_isClassicSiteOrOneDrive ? _usersOutsideGroupBuilder.VisibleSharePointObjectsCount : null,
                    SharedExternallyCount = _externalUsersBuilder.VisibleSharePointObjectsCount,
                    SharedWithAnyoneCount = _anonymousLinkBuilder.VisibleSharePointObjectsCount
                };

            /// <summary>
            /// Chooses the tab shown first: allItems for classic sites, sharedOutsideTheGroup when
            /// a group is selected.
            /// </summary>
            private string _initialKey => _isClassicSiteOrOneDrive ? "allItems" : "sharedOutsideTheGroup";

            /// <summary>
            /// Group-connected case. selectedGroupMemberIds holds the selected group's members and
            /// owners, and the same instance goes to every sub-builder.
            /// </summary>
            public PermissionsReviewCompositeBuilder(
                HashSet<int> selectedGroupMemberIds,
                Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> groupOwnersLookup,
                Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> groupMembersLookup,
                Dictionary<int, List<SpObjectPermission>> roleAssignmentMappings,
                Dictionary<int, HashSet<SiteCollectionAdministratorInfo>> siteAdminLookup,
                Dictionary<int, List<SharePointObjectNode>> sharePointObjectsMappings,
                Dictionary<int, SiteInfoBase> siteInfosById,
                Dictionary<string, JToken> fullControlMap,
                UnifiedGroupsChecker unifiedGroupPrincipalChecker,
                ReportTypeEnum reportType,
                IMapper mapper,
                bool onlyObjectsWithUniquePermissions,
                IFilters currentFilters
            ) : base(
                groupOwnersLookup,
                groupMembersLookup,
                roleAssignmentMappings,
                siteAdminLookup,
                sharePointObjectsMappings,
                siteInfosById,
                fullControlMap,
                unifiedGroupPrincipalChecker,
                reportType,
                mapper,
                onlyObjectsWithUniquePermissions,
                currentFilters
            )
            {
                // Each sub-builder is given the composite's PermissionLevelMap when it is created,
                // so it starts from the same map as the composite.
                _allItemsBuilder = new PermissionsReviewPermissionMatrixReportCompactBuilder(
                    selectedGroupMemberIds,
                    groupOwnersLookup,
                    groupMembersLookup,
                    roleAssignmentMappings,
                    siteAdminLookup,
                    sharePointObjectsMappings,
                    siteInfosById,
                    fullControlMap,
                    unifiedGroupPrincipalChecker,
                    reportType,
                    mapper,
                    onlyObjectsWithUniquePermissions,
                    currentFilters
                ) { PermissionLevelMap = PermissionLevelMap };

                // The member set is passed on as usersWithAccessOnRootWeb, so the outside-group
                // and external builders hide exactly the selected group's users.
                createBuilders(
                    groupOwnersLookup,
                    groupMembersLookup,
                    roleAssignmentMappings,
                    siteAdminLookup,
                    sharePointObjectsMappings,
                    siteInfosById,
                    fullControlMap,
                    unifiedGroupPrincipalChecker,
                    reportType,
                    mapper,
                    onlyObjectsWithUniquePermissions,
                    currentFilters,
                    selectedGroupMemberIds
                );
            }

            /// <summary>
            /// Classic-site or OneDrive case, used when no group is selected in the filter.
            /// </summary>
            public PermissionsReviewCompositeBuilder(
                Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> groupOwnersLookup,
                Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> groupMembersLookup,
                Dictionary<int, List<SpObjectPermission>> roleAssignmentMappings,
                Dictionary<int, HashSet<SiteCollectionAdministratorInfo>> siteAdminLookup,
                Dictionary<int, List<SharePointObjectNode>> sharePointObjectsMappings,
                Dictionary<int, SiteInfoBase> siteInfosById,
                Dictionary<string, JToken> fullControlMap,
                UnifiedGroupsChecker unifiedGroupPrincipalChecker,
                ReportTypeEnum reportType,
                IMapper mapper,
                bool onlyObjectsWithUniquePermissions,
                IFilters currentFilters
            ) : base(
                groupOwnersLookup,
                groupMembersLookup,
                roleAssignmentMappings,
                siteAdminLookup,
                sharePointObjectsMappings,
                siteInfosById,
                fullControlMap,
                unifiedGroupPrincipalChecker,
                reportType,
                mapper,
                onlyObjectsWithUniquePermissions,
                currentFilters
            )
            {
                // The flag must be set before createBuilders runs, because createBuilders reads it
                // to skip the outside-the-group builder.
                _isClassicSiteOrOneDrive = true;
                // The classic builder and the filtering builders share this one set. It is empty
                // now and fills up only while the allItems tree is built.
                var selectedGroupMemberIds = new HashSet<int>();
                // Unlike the group-connected case, the allItems builder here records root-web
                // principals into the shared set as it builds nodes.
                _allItemsBuilder = new PermissionsReviewClassicSiteBuilder(
                    selectedGroupMemberIds,
                    groupOwnersLookup,
                    groupMembersLookup,
                    roleAssignmentMappings,
                    siteAdminLookup,
                    sharePointObjectsMappings,
                    siteInfosById,
                    fullControlMap,
                    unifiedGroupPrincipalChecker,
                    reportType,
                    mapper,
                    onlyObjectsWithUniquePermissions,
                    currentFilters
                ) { PermissionLevelMap = PermissionLevelMap };

                createBuilders(
                    groupOwnersLookup,
                    groupMembersLookup,
                    roleAssignmentMappings,
                    siteAdminLookup,
                    sharePointObjectsMappings,
                    siteInfosById,
                    fullControlMap,
                    unifiedGroupPrincipalChecker,
                    reportType,
                    mapper,
                    onlyObjectsWithUniquePermissions,
                    currentFilters,
                    selectedGroupMemberIds
                );
            }

            /// <summary>
            /// Creates the filtering sub-builders. usersWithAccessOnRootWeb is the same set
            /// instance the allItems builder holds, not a copy made here.
            /// </summary>
            private void createBuilders(
                Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> groupOwnersLookup,
                Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> groupMembersLookup,
                Dictionary<int, List<SpObjectPermission>> roleAssignmentMappings,
                Dictionary<int, HashSet<SiteCollectionAdministratorInfo>> siteAdminLookup,
                Dictionary<int, List<SharePointObjectNode>> sharePointObjectsMappings,
                Dictionary<int, SiteInfoBase> siteInfosById,
                Dictionary<string, JToken> fullControlMap,
                UnifiedGroupsChecker unifiedGroupPrincipalChecker,
                ReportTypeEnum reportType,
                IMapper mapper,
                bool onlyObjectsWithUniquePermissions,
                IFilters currentFilters,
                HashSet<int> usersWithAccessOnRootWeb
            )
            {
                // _usersOutsideGroupBuilder stays null for classic sites. AdditionalData and
                // BuildPermissionsMatrixNodeTree check the flag before using it.
                if (!_isClassicSiteOrOneDrive)
                {
                    _usersOutsideGroupBuilder = new PermissionsReviewPrincipalsOutsideGroupBuilder(
                        usersWithAccessOnRootWeb,
                        groupOwnersLookup,
                        groupMembersLookup,
                        roleAssignmentMappings,
                        siteAdminLookup,
                        sharePointObjectsMappings,
                        siteInfosById,
                        fullControlMap,
                        unifiedGroupPrincipalChecker,
                        reportType,
                        mapper,
                        onlyObjectsWithUniquePermissions,
                        currentFilters
                    ) { PermissionLevelMap = PermissionLevelMap };
                }

                // The filters are cloned so that adding the users-only selection changes only the
                // external builder, not currentFilters used by the other builders.
                var usersOnlyFilters = currentFilters.Clone();
                usersOnlyFilters.AddFilterValue(BuiltinFilters.UserSelectionFilter, new FilterValue<UserSelectionFilterEnum>(UserSelectionFilterEnum.Users));
                _externalUsersBuilder = new PermissionsReviewPrincipalsOutsideGroupBuilder(
                    usersWithAccessOnRootWeb,
                    groupOwnersLookup,
                    groupMembersLookup,
                    roleAssignmentMappings,
                    siteAdminLookup,
                    sharePointObjectsMappings,
                    siteInfosById,
                    fullControlMap,
                    unifiedGroupPrincipalChecker,
                    reportType,
                    mapper,
                    onlyObjectsWithUniquePermissions,
                    usersOnlyFilters
                ) { PermissionLevelMap = PermissionLevelMap };

                // This builder keeps the unmodified filters. Its own isPrincipalFilteredOut
                // ignores them and lets through only non-user principals when filterOnlyUsers is
                // true.
                _anonymousLinkBuilder = new PermissionsReviewAnonymousItemsBuilder(
                    usersWithAccessOnRootWeb,
                    groupOwnersLookup,
                    groupMembersLookup,
                    roleAssignmentMappings,
                    siteAdminLookup,
                    sharePointObjectsMappings,
                    siteInfosById,
                    fullControlMap,
                    unifiedGroupPrincipalChecker,
                    reportType,
                    mapper,
                    onlyObjectsWithUniquePermissions,
                    currentFilters
                ) { PermissionLevelMap = PermissionLevelMap };
            }

            /// <summary>
            /// Runs once per selected site. The order matters: allItems is built first so that, for
            /// classic sites, the shared principal set is filled before sharedExternally applies
            /// it.
            /// </summary>
            public override void BuildPermissionsMatrixNodeTree(ObjectHierarchyTreeViewModel rootNode, SharePointObjectNode rootObject)
            {
                // The root must be a PermissionsReviewObjectHierarchyTreeViewModel, because
                // MappedTree and InitialKey exist only on that type.
                var filterableRootNode = rootNode as PermissionsReviewObjectHierarchyTreeViewModel;

                // The keys used here are the same strings _initialKey returns, so the initial tab
                // always names an existing subtree.
                buildTree("allItems", filterableRootNode, rootObject, _allItemsBuilder);
                buildTree("sharedExternally", filterableRootNode, rootObject, _externalUsersBuilder);
                buildTree("sharedWithAnyone", filterableRootNode, rootObject, _anonymousLinkBuilder);
                if (!_isClassicSiteOrOneDrive)
                  buildTree("sharedOutsideTheGroup", filterableRootNode, rootObject, _usersOutsideGroupBuilder);

                // Reset on every site, with the same value each time, since the flag is fixed for
                // the composite's lifetime.
                filterableRootNode.InitialKey = _initialKey;
            }

            /// <summary>
            /// Each builder gets a fresh empty container node. It is stored under the key and also
            /// added to Children, so the subtree can be reached through either.
            /// </summary>
            private void buildTree(string key, PermissionsReviewObjectHierarchyTreeViewModel filterableRootNode, SharePointObjectNode rootObject,
                PermissionsReviewPermissionMatrixReportCompactBuilder builder)
            {
                // Assigning replaces any subtree a previous site left under this key, while
                // Children keeps every subtree added.
                filterableRootNode.MappedTree[key] = new ObjectHierarchyTreeViewModel();
                filterableRootNode.Children.Add(filterableRootNode.MappedTree[key]);
                builder.BuildPermissionsMatrixNodeTree(filterableRootNode.MappedTree[key] as ObjectHierarchyTreeViewModel, rootObject);
            }
        }

        /// <summary>
        /// Base for the review builders. It counts objects that end up with visible principals and
        /// holds the shared member set the subclasses read or fill.
        /// </summary>
        protected class PermissionsReviewPermissionMatrixReportCompactBuilder : PermissionMatrixReportCompactBuilder
        {
            /// <summary>
            /// Because the underlying set is a HashSet, an object finished more than once is still
            /// counted once.
            /// </summary>
            public int VisibleSharePointObjectsCount => _sharepointObjectsThatHaveVisibleUsers.Count;

            private readonly HashSet<int> _sharepointObjectsThatHaveVisibleUsers = new HashSet<int>();

            protected readonly HashSet<int> _selectedGroupMemberIds;

            public PermissionsReviewPermissionMatrixReportCompactBuilder(
                HashSet<int> selectedGroupMemberIds,
                Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> groupOwnersLookup,
                Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> groupMembersLookup, 
                Dictionary<int, List<SpObjectPermission>> roleAssignmentMappings, 
                Dictionary<int, HashSet<SiteCollectionAdministratorInfo>> siteAdminLookup, 
                Dictionary<int, List<SharePointObjectNode>> sharePointObjectsMappings, 
                Dictionary<int, SiteInfoBase> siteInfosById, 
                Dictionary<string, JToken> fullControlMap, 
                UnifiedGroupsChecker unifiedGroupPrincipalChecker, 
                ReportTypeEnum reportType, 
                IMapper mapper, 
                bool onlyObjectsWithUniquePermissions,
                IFilters currentFilters
            ) : base(
                groupOwnersLookup, 
                groupMembersLookup, 
                roleAssignmentMappings, 
                siteAdminLookup, 
                sharePointObjectsMappings, 
                siteInfosById, 
                fullControlMap, 
                unifiedGroupPrincipalChecker, 
                reportType, 
                mapper, 
                onlyObjectsWithUniquePermissions, 
                currentFilters
            )
            {
                _selectedGroupMemberIds = selectedGroupMemberIds;
                // Counting runs as each object node is finished, so the count reflects principals
                // left after this builder's filters.
                onObjectHierarchyNodeFinished += OnObjectHierarchyNodeFinished;
            }

            /// <summary>
            /// An object counts only if it is not a root web, does not inherit permissions, and has
            /// at least one principal child. A list with unique permissions and one visible user
            /// counts; the root web never does.
            /// </summary>
            private void OnObjectHierarchyNodeFinished(object sender, ObjectHierarchyTreeViewModel e)
            {
                var hasPrincipalNode = e.Children.Any(c => c is PrincipalHierarchyTreeViewModel);
                if (e.IsRootWeb == false && e.InheritsPermissions == false && hasPrincipalNode)
                {
                    _sharepointObjectsThatHaveVisibleUsers.Add(e.DatabaseId);
                }
            }
            /// <summary>
            /// Only users are matched. A group whose id happens to be in the set is not treated as
            /// a member.
            /// </summary>
            protected bool isUserInGroup(int principalId, PrincipalTypeEnum principalType)
            {
                return principalType == PrincipalTypeEnum.User && _selectedGroupMemberIds.Contains(principalId);
            }
        }

        /// <summary>
        /// Allows every principal but records those found on the root web into the shared set.
        /// Later builders then treat them as having root-site access.
        /// </summary>
        protected class PermissionsReviewClassicSiteBuilder : PermissionsReviewPermissionMatrixReportCompactBuilder
        {
            public PermissionsReviewClassicSiteBuilder(
                HashSet<int> selectedGroupMemberIds,
                Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> groupOwnersLookup,
                Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> groupMembersLookup,
                Dictionary<int, List<SpObjectPermission>> roleAssignmentMappings,
                Dictionary<int, HashSet<SiteCollectionAdministratorInfo>> siteAdminLookup,
                Dictionary<int, List<SharePointObjectNode>> sharePointObjectsMappings,
                Dictionary<int, SiteInfoBase> siteInfosById,
                Dictionary<string, JToken> fullControlMap,
                UnifiedGroupsChecker unifiedGroupPrincipalChecker,
                ReportTypeEnum reportType,
                IMapper mapper,
                bool onlyObjectsWithUniquePermissions,
                IFilters currentFilters
            ) : base(
                selectedGroupMemberIds,
                groupOwnersLookup,
                groupMembersLookup,
                roleAssignmentMappings,
                siteAdminLookup,
                sharePointObjectsMappings,
                siteInfosById,
                fullControlMap,
                unifiedGroupPrincipalChecker,
                reportType,
                mapper,
                onlyObjectsWithUniquePermissions,
                currentFilters
            )
            {
            }
            /// <summary>
            /// For admins the root object decides whether the id is recorded, so admins count as
            /// root-web principals whenever that object is the root web.
            /// </summary>
            protected override PrincipalHierarchyTreeViewModel buildAdminNode(SharePointObjectNode rootObject, ObjectHierarchyTreeViewModel node, 
                SiteCollectionAdministratorInfo admin, PrincipalHierarchyTreeViewModel siteAdminGroupNode)
            {
                var adminNode = base.buildAdminNode(rootObject, node, admin, siteAdminGroupNode);
                populateRootWebUsers(adminNode, rootObject);
                return adminNode;
            }
            protected override PrincipalHierarchyTreeViewModel buildDirectlyAssignedPrincipalNode(SharePointObjectNode spObject, ObjectHierarchyTreeViewModel node, 
                SpObjectPermission principalNodePermission, Dictionary<string, JToken> permissionsLookup, List<int> principalPermissionRoleIds)
            {
                var principalNode = base.buildDirectlyAssignedPrincipalNode(spObject, node, principalNodePermission, permissionsLookup, principalPermissionRoleIds);
                populateRootWebUsers(principalNode, spObject);
                return principalNode;
            }

            protected override PrincipalHierarchyTreeViewModel buildGroupMemberNode(SharePointObjectNode spObject, PrincipalHierarchyTreeViewModel groupNode, 
                PrincipalWithHierarchyInfo member, UnifiedGroupMemberTypeEnum? groupRoleType)
            {
                var memberNode = base.buildGroupMemberNode(spObject, groupNode, member, groupRoleType);
                populateRootWebUsers(memberNode, spObject);
                return memberNode;
            }

            /// <summary>
            /// Nodes on subsites, lists and items are ignored. Only principals attached to the root
            /// web are added.
            /// </summary>
            private void populateRootWebUsers(PrincipalHierarchyTreeViewModel node, SharePointObjectNode spObject)
            {
                if (!spObject.IsRootWeb)
                {
                    return;
                }

                // Adding to a HashSet is idempotent, so a principal met on several root-web nodes
                // is stored once.
                _selectedGroupMemberIds.Add(node.DatabaseId);
            }
        }

        /// <summary>
        /// Shows only users who are not in the shared set. Created twice: once with the caller's
        /// filters for outside-the-group, and once with the users-only clone for external sharing.
        /// </summary>
        protected class PermissionsReviewPrincipalsOutsideGroupBuilder : PermissionsReviewPermissionMatrixReportCompactBuilder
        {
            public PermissionsReviewPrincipalsOutsideGroupBuilder(
                HashSet<int> selectedGroupMemberIds,
                Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> groupOwnersLookup,
                Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> groupMembersLookup,
                Dictionary<int, List<SpObjectPermission>> roleAssignmentMappings,
                Dictionary<int, HashSet<SiteCollectionAdministratorInfo>> siteAdminLookup,
                Dictionary<int, List<SharePointObjectNode>> sharePointObjectsMappings,
                Dictionary<int, SiteInfoBase> siteInfosById,
                Dictionary<string, JToken> fullControlMap,
                UnifiedGroupsChecker unifiedGroupPrincipalChecker,
                ReportTypeEnum reportType,
                IMapper mapper,
                bool onlyObjectsWithUniquePermissions,
                IFilters currentFilters
            ) : base(
                selectedGroupMemberIds,
                groupOwnersLookup,
                groupMembersLookup,
                roleAssignmentMappings,
                siteAdminLookup,
                sharePointObjectsMappings,
                siteInfosById,
                fullControlMap,
                unifiedGroupPrincipalChecker,
                reportType,
                mapper,
                onlyObjectsWithUniquePermissions,
                currentFilters
            )
            {
            }

            /// <summary>
            /// Any one condition is enough to hide a principal. For example, user 7 is hidden when
            /// 7 is in the set, a group is hidden when filterOnlyUsers is false, and anything the
            /// base filter rejects is hidden too.
            /// </summary>
            protected override bool isPrincipalFilteredOut(
                int principalId,
                PrincipalTypeEnum principalType,
                IPrincipalFilterValues principalFilterValues,
                bool filterOnlyUsers) =>
                // filter groups out even if user decided to see groups
                ((filterOnlyUsers == false && principalType != PrincipalTypeEnum.User) ||
                 base.isPrincipalFilteredOut(principalId, principalType, principalFilterValues, filterOnlyUsers) || // filter principals that were filtered out by platform filter
                 isUserInGroup(principalId, principalType)); // filter users that are in any group that is used on root site
        }

        /// <summary>
        /// Keeps only non-user principals and marks groups with sharing-link kind 5 or 4 as always
        /// visible.
        /// </summary>
        protected class PermissionsReviewAnonymousItemsBuilder : PermissionsReviewPermissionMatrixReportCompactBuilder
        {
            public PermissionsReviewAnonymousItemsBuilder(
                HashSet<int> selectedGroupMemberIds,
                Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> groupOwnersLookup,
                Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> groupMembersLookup,
                Dictionary<int, List<SpObjectPermission>> roleAssignmentMappings,
                Dictionary<int, HashSet<SiteCollectionAdministratorInfo>> siteAdminLookup,
                Dictionary<int, List<SharePointObjectNode>> sharePointObjectsMappings,
                Dictionary<int, SiteInfoBase> siteInfosById,
                Dictionary<string, JToken> fullControlMap,
                UnifiedGroupsChecker unifiedGroupPrincipalChecker,
                ReportTypeEnum reportType,
                IMapper mapper,
                bool onlyObjectsWithUniquePermissions,
                IFilters currentFilters
            ) : base(
                selectedGroupMemberIds,
                groupOwnersLookup,
                groupMembersLookup,
                roleAssignmentMappings,
                siteAdminLookup,
                sharePointObjectsMappings,
                siteInfosById,
                fullControlMap,
                unifiedGroupPrincipalChecker,
                reportType,
                mapper,
                onlyObjectsWithUniquePermissions,
                currentFilters
            )
            {
            }

            /// <summary>
            /// The platform principal filters are ignored entirely. A principal survives only when
            /// filterOnlyUsers is true and it is not a user.
            /// </summary>
            protected override bool isPrincipalFilteredOut(
                int principalId,
                PrincipalTypeEnum principalType,
                IPrincipalFilterValues principalFilterValues,
                bool filterOnlyUsers) =>
                (filterOnlyUsers == false || principalType == PrincipalTypeEnum.User);

            /// <summary>
            /// A null kind, or any value other than 5 or 4, is not forced visible.
            /// </summary>
            protected override bool isAlwaysVisibleGroup(string loginName, int? groupSharingLinkKind) =>
                groupSharingLinkKind is 5 or 4;
        }
    }
}
