/*
 * Builds hierarchy report data as a tree of SharePoint objects, with the principals that hold
 * permissions on each object hung beneath it, and builds the report columns, including one boolean
 * column per permission level. Subclasses supply the tree through GetHierarchyPermissionsTree.
 * loadDataInternal sorts the top level of that tree by name, and loadDataAndAdditionalDataInternal
 * passes it on with no additional data. The nested PermissionMatrixReportBuilder takes lookups
 * that were loaded beforehand, keyed by parent object, permission scope, group, site collection
 * and site, and builds one root object at a time. For each it attaches the site admins, walks the
 * child objects recursively, and adds principals with their nested group memberships, pruning
 * nodes that end up empty or filtered out. generateHierarchyColumnDefinitions turns the entries of
 * _permissionLevelMap into dynamic columns and returns only the base columns while that field is
 * null.
 */
using AutoMapper;
using Newtonsoft.Json.Linq;
using MivaVex.SecurityManager.Base.BaseModels.BaseFilterModels;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.DataLoader;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Business;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.HierarchyTreeViewModels;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Business.Utilities.Extensions;
using MivaVex.SecurityManager.SPO.Repositories;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;

namespace MivaVex.SecurityManager.Reports.Base
{
    /// <summary>
    /// The HierarchyReportBase is used as a base for all reports showing hierarchy based objects
    /// Hierarchy objects a object arranged in a tree-like structure
    /// </summary>
    public abstract class HierarchyReportBase : ReportBase<FlatTreeListData, FlatTreeListData, object>
    {
        protected UnifiedGroupsChecker _unifiedGroupPrincipalChecker;
        /// <summary>
        /// Used to hold the dynamic SP permissions mapped by name -> id.
        /// </summary>
        protected ConcurrentDictionary<string, int> _permissionLevelMap;
        /// <summary>
        /// These three dependencies are set once by the constructor. SharePointObjectsRepository
        /// serves both the structure queries in getMappedSharePointStructure and the role ordering
        /// used for the dynamic columns.
        /// </summary>
        protected readonly ISitesRepository SitesRepository;
        protected readonly ISharePointObjectsRepository SharePointObjectsRepository;
        protected readonly IMapper mapper;
        /// <summary>
        /// Display name of the artificial group node that gathers the site collection
        /// administrators. buildAdminNode copies it into each admin's GivenThrough, so the grid
        /// shows that access came through this node.
        /// </summary>
        private const string siteAdminNodeName = "Site Admins";

        /// <summary>
        /// Get the loaded data
        /// </summary>
        /// <returns>DataSet containing the data</returns>
        protected abstract Task<FlatTreeListData> GetHierarchyPermissionsTree();

        /// <summary>
        /// Hierarchy reports use object as their additional-data type, and the second slot of the
        /// tuple is always null here.
        /// </summary>
        protected override async Task<(FlatTreeListData, object)> loadDataAndAdditionalDataInternal()
        {
            var mainData = await loadDataInternal();
            return (mainData, null);
        }

        /// <summary>
        /// Only the root's direct children are sorted here, by Name. Deeper object levels are
        /// ordered by the builder as it creates them. A null or empty Children list is returned
        /// unchanged.
        /// </summary>
        protected async Task<FlatTreeListData> loadDataInternal()
        {
            var root = await GetHierarchyPermissionsTree();
            // The null-conditional makes this a bool?, so comparing it with true skips both a null
            // list and an empty one.
            if (root.Children?.Any() == true)
            {
                root.Children = root.Children.OrderBy(siteRootObjects => siteRootObjects.Name).ToList();
            }
            return root;
        }
        
        /// <summary>
        /// The dataType argument is ignored, and the columns are always generated for
        /// ExportHierarchyTreeViewModels.
        /// </summary>
        protected override List<ColumnDefinition> generateReportColumnDefinitions(Type dataType = null)
        {
            return  generateHierarchyColumnDefinitions(typeof(ExportHierarchyTreeViewModels));
        }
        protected List<ColumnDefinition> generateHierarchyColumnDefinitions(Type dataType)
        {
            // No permission levels have been recorded yet, so no dynamic columns can be built and
            // only the predefined ones are returned.
            if (this._permissionLevelMap == null)
            {
                return base.generateReportColumnDefinitions(dataType);
            }
            List<ColumnDefinition> result = new List<ColumnDefinition>();

            // We need to specify positions for our dynamic columns that come after the other predefined one: 
            // but the positions need to also reflect the order we extracted them from the site collection
            int position = 200;
            // FirstOrDefault yields 0 when no tenant is selected, and that 0 is then passed on to
            // the role ordering query.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            // The ordered role ids come back from an async repository call and are awaited
            // synchronously through Result. The returned order decides where each dynamic column
            // is placed.
            var orderedRoleDefinitions = SharePointObjectsRepository.GetOrderedSharePointSiteRoleIds(tenantId, _cancellationToken).Result.ToList();
            foreach (var permName in this._permissionLevelMap.Keys)
            {
                var spPermissionId = this._permissionLevelMap[permName];
                // FindIndex returns -1 when the permission's id is not among the ordered roles.
                // For example, with ordered ids [5, 3, 7], permission id 3 is found at index 1 and
                // gets column position 200 + 1 = 201. Id 9 is not found and gets 200 + 100 = 300,
                // so unlisted roles sort after the listed ones as long as fewer than 100 roles are
                // listed.
                int spOrderPosition = orderedRoleDefinitions.FindIndex((int spid) => spid == spPermissionId);
                int colPos = spOrderPosition >= 0 ? position + spOrderPosition : position + 100;
                // Each permission title becomes a boolean column of fixed width. Its header is the
                // title itself, as recorded in the map.
                ColumnDefinition col = new BoolColumnDefinition()
                {
                    HeaderText = permName,
                    Position = colPos,
                    MinWidth = 150,
                    Width = 150
                };
                // Both the data field and the display value are the permission title. Principal
                // nodes store the same titles as keys in their DynamicPermissions dictionary, so
                // each cell reads true from there when the principal holds that level.
                col.SetDataField(permName);
                col.SetDisplayValue(permName);
                result.Add(col);
            }
            // We also add the default columns set or whatever dataType we got as a parameter:
            return base.generateReportColumnDefinitions(dataType).Concat(result).OrderBy(col => col.Position).ToList();
        }

        #region PermissionsTreeBuilding
        /// <summary>
        /// Only the tenant repository goes to the base report. The other dependencies are kept for
        /// structure loading and for mapping in the derived reports.
        /// </summary>
        protected HierarchyReportBase(ITenantRepository tenantRepository, ISitesRepository sitesRepository, ISharePointObjectsRepository sharePointObjectsRepository, IMapper mapper) : base(tenantRepository)
        {
            this.SitesRepository = sitesRepository;
            this.SharePointObjectsRepository = sharePointObjectsRepository;
            this.mapper = mapper;
        }

        /// <summary>
        /// Returns lists of child objects keyed by the parent id, which the builder later reads
        /// through node.DatabaseId. When no object is selected in the SharePoint objects filter and
        /// the unique-permission filter asks for unique objects only, the structure is loaded for
        /// the selected sites with only uniquely permissioned items. In every other case it is
        /// loaded from the selected object ids, and selectedSites is not used.
        /// </summary>
        protected Task<Dictionary<int, List<SharePointObjectNode>>> getMappedSharePointStructure(int tenantId, List<int> selectedSites, List<int> selectedObjectIds, ContentLevelDisplayEnum contentLevel)
        {
            bool hasEmptyFilter = !_currentFilters.GetFilterValue<int>(BuiltinFilters.SharePointObjectsFilter).HasItemSelected;
            bool hasUniquePermSelected = _currentFilters.GetFilterValue<int>(BuiltinFilters.UniquePermissionSelectionFilter).FirstOrDefault() == (int)UniquePermissionSelectionFilterEnum.OnlyObjectsWithUniquePermissions;
            if (hasEmptyFilter && hasUniquePermSelected)
            {
                return SharePointObjectsRepository.GetOnlyUniqueItemsMappedStructureAsync(tenantId, selectedSites, contentLevel, _cancellationToken);
            }
            return SharePointObjectsRepository.GetMappedStructureAsync(tenantId, selectedObjectIds, contentLevel, _cancellationToken);
        }

        /// <summary>
        /// Turns the preloaded lookups into the view-model tree for one root object per call. It
        /// records every permission title it places on a principal node in PermissionLevelMap.
        /// Subclasses can change how nodes are made through the virtual members and the
        /// onObjectHierarchyNodeFinished hook.
        /// </summary>
        protected class PermissionMatrixReportBuilder
        {
            /// <summary>
            /// Keyed by permission scope id rather than object id, so every object that shares a
            /// scope reads the same list of assignments.
            /// </summary>
            protected readonly Dictionary<int, List<SpObjectPermission>> _roleAssignmentMappings;
            // Here the key is the group id, and the values are the user ids:
            protected readonly Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> _groupMembersLookup;
            /// <summary>
            /// Group owners keyed by group id. They are consulted only when the group has no entry
            /// in the members lookup and its type is an AAD group with a connected site.
            /// </summary>
            protected readonly Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> _groupOwnersLookup;
            //the key is the site collection id, and the values are the admins
            protected readonly Dictionary<int, HashSet<SiteCollectionAdministratorInfo>> _siteAdminLookup;
            /// <summary>
            /// Child objects keyed by the id of their parent object. A key that is missing means
            /// the object has no children to walk.
            /// </summary>
            protected readonly Dictionary<int, List<SharePointObjectNode>> _sharePointObjectsMappings;
            /// <summary>
            /// Site information keyed by site id. It is used to pick each object's site type and to
            /// build the parent site node for objects that are not root webs.
            /// </summary>
            protected readonly Dictionary<int, SiteInfoBase> _siteInfosById;
            /// <summary>
            /// Permission set given to the site admin group node and to every admin under it. It is
            /// the same dictionary instance in each place.
            /// </summary>
            protected readonly Dictionary<string, JToken> _fullControlMap;
            protected readonly UnifiedGroupsChecker _unifiedGroupPrincipalChecker;
            protected readonly IMapper _mapper;
            protected readonly ReportTypeEnum _reportType;
            protected readonly bool _onlyObjectsWithUniquePermissions;
            protected readonly IFilters _currentFilters;

            /// <summary>
            /// Flat lookup from object ID to node, built from every list in the structure mapping.
            /// </summary>
            protected readonly Dictionary<int, SharePointObjectNode> _sharePointObjectLookup;

            /// <summary>
            /// Maps each permission title seen on a kept principal to its role id. A title seen
            /// again overwrites the id stored before it.
            /// </summary>
            public ConcurrentDictionary<string, int> PermissionLevelMap { get; set; } = new ConcurrentDictionary<string, int>();
            /// <summary>
            /// Called for every child object node created in buildNodePermissionsTree, after its
            /// subtree is built and before the empty-node check. It therefore also fires for nodes
            /// that are later dropped. The default handler does nothing.
            /// </summary>
            protected EventHandler<ObjectHierarchyTreeViewModel> onObjectHierarchyNodeFinished = (o, node) =>
            {
                
            };
            /// <summary>
            /// The lookups are stored as passed, and the builder only reads from them. Only the
            /// node tree and PermissionLevelMap are filled while it runs.
            /// </summary>
            public PermissionMatrixReportBuilder(
                Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> groupOwnersLookup, Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> groupMembersLookup,
                Dictionary<int, List<SpObjectPermission>> roleAssignmentMappings, Dictionary<int, HashSet<SiteCollectionAdministratorInfo>> siteAdminLookup,
                Dictionary<int, List<SharePointObjectNode>> sharePointObjectsMappings, Dictionary<int, SiteInfoBase> siteInfosById,
                Dictionary<string, JToken> fullControlMap, UnifiedGroupsChecker unifiedGroupPrincipalChecker, ReportTypeEnum reportType, IMapper mapper, bool onlyObjectsWithUniquePermissions, IFilters currentFilters)
            {
                _groupOwnersLookup = groupOwnersLookup;
                _groupMembersLookup = groupMembersLookup;
                _roleAssignmentMappings = roleAssignmentMappings;
                _unifiedGroupPrincipalChecker = unifiedGroupPrincipalChecker;
                _siteAdminLookup = siteAdminLookup;
                _sharePointObjectsMappings = sharePointObjectsMappings;
                // Flattens every child list into one dictionary by ID. ToDictionary throws if the
                // same ID appears in more than one list.
                _sharePointObjectLookup = _sharePointObjectsMappings.Values.SelectMany(x => x).ToDictionary(x => x.ID, x => x);
                _siteInfosById = siteInfosById;
                _reportType = reportType;
                _onlyObjectsWithUniquePermissions = onlyObjectsWithUniquePermissions;
                _mapper = mapper;
                _fullControlMap = fullControlMap;
                _currentFilters = currentFilters;
            }
            /// <summary>
            /// Build a permission matrix tree structure from the provided data (start with the root object - site)
            /// </summary>
            /// <param name="rootNode">The node that will take the built tree structure</param>
            /// <param name="rootObject">The SharePoint object representation [should be a ROOT structure (web or site)]</param>
            public virtual void BuildPermissionsMatrixNodeTree(ObjectHierarchyTreeViewModel rootNode, SharePointObjectNode rootObject)
            {
                // The root object is mapped first so that admins, child objects and principals can
                // all be attached to it. Its children end up in that order: the admin group, then
                // the object subtree, then the directly assigned principals.
                var root = mapSpObjectsNodeToViewModel(rootObject);

                // Add the site admins
                buildSiteAdminTree(rootObject, root);
                // Fills the root with its descendant objects, recursively, before its own
                // principals are appended after them.
                buildNodePermissionsTree(root);
                // Direct role assignments on the root are added here without the unique-permission
                // check that buildNodePermissionsTree applies to child objects.
                buildPrincipalRoleAssignmentTree(rootObject, root);
                // A root that gained no admins, objects or principals contributes nothing, so
                // rootNode is left unchanged.
                if (!root.Children.Any())
                {
                    return;
                }

                ObjectHierarchyTreeViewModel rootSiteNode = root;
                // A root web becomes a top-level node directly, because its site admins were
                // already attached to it above.
                if (rootObject.IsRootWeb)
                {
                    rootNode.Children.Add(rootSiteNode);
                    return;
                }

                // If we only have a webId -> we assume that we don't have a site Id, so we add the site structure from the _siteInfosById
                SharePointObjectNode parentSiteObject = _mapper.Map<SharePointObjectNode>(_siteInfosById[rootObject.SiteID]);
                
                /// Add it as a node to the start node
                rootSiteNode = mapSpObjectsNodeToViewModel(parentSiteObject);
                // A web that is not a root web is placed under a node for its site collection; the
                // lookup just above throws if its SiteID is missing from _siteInfosById. If a
                // top-level node with the same DatabaseId already exists, this web is added under
                // it, and the site admins are not attached a second time.
                if (rootNode.Children.Any(rn => rn.DatabaseId == rootSiteNode.DatabaseId))
                {
                    rootNode.Children.FirstOrDefault(rn => rn.DatabaseId == rootSiteNode.DatabaseId).Children.Add(root);
                    return; ///this whole site is already added so we skip it :!!!
                }

                // Admins are attached to the new site node only if rootObject or that mapped site
                // node has IsRootWeb set. Otherwise buildSiteAdminTree returns without adding
                // anything.
                buildSiteAdminTree(rootObject, rootSiteNode);

                // The web's own subtree goes under the site node, and only then is the site node
                // placed at the top level.
                rootSiteNode.Children.Add(root);
                rootNode.Children.Add(rootSiteNode);
            }
            /// <summary>
            /// Children are read from the mapping by the node's DatabaseId and sorted by Name. Each
            /// child is built depth-first before its own principals are added, and it is kept only
            /// if it ends up with any children. For example, a folder with no principals whose only
            /// file holds a direct assignment is kept, because the file keeps it non-empty. A leaf
            /// item with no principals is dropped.
            /// </summary>
            private void buildNodePermissionsTree(ObjectHierarchyTreeViewModel node) // This should recursively build the node structure
            {
                var rootID = node.DatabaseId;
                if (!_sharePointObjectsMappings.ContainsKey(rootID))
                {
                    return;
                }
                var nodesToBuildStructureFrom = _sharePointObjectsMappings[rootID].OrderBy(x => x.Name).ToList();
                foreach (var spObjectNode in nodesToBuildStructureFrom)
                {
                    var mappedNode = mapSpObjectsNodeToViewModel(spObjectNode);
                    buildNodePermissionsTree(mappedNode);
                    // With the unique-only option set, objects that inherit permissions get no
                    // principal nodes, but they can still stay in the tree as containers of
                    // descendants that qualify.
                    if (!_onlyObjectsWithUniquePermissions || spObjectNode.HasUniqueRoleAssignments)
                    {
                        // Objects whose permission scope has no assignments are skipped here, so
                        // an empty map is never built for them.
                        if (_roleAssignmentMappings.ContainsKey(spObjectNode.PermissionScopeID))
                        {
                            buildPrincipalRoleAssignmentTree(spObjectNode, mappedNode);
                        }
                    }

                    // This calls every time we create a node - any specific module can use this to store the created node
                    // to insert -> requires external reference that will be the same while the nodes are made!
                    onObjectHierarchyNodeFinished(this, mappedNode);

                    if (mappedNode.Children.Any() == true)
                    {
                        node.Children.Add(mappedNode);
                    }
                }
            }
            /// <summary>
            /// Returns the assignments on the object's permission scope grouped by principal id, or
            /// an empty dictionary when the scope is unknown. The HashSet removes entries that
            /// SpObjectPermission treats as equal before grouping. For example, (p1, Read), (p1,
            /// Edit) and (p2, Read) become {p1: [Read, Edit], p2: [Read]}.
            /// </summary>
            Dictionary<int, List<SpObjectPermission>> getRoleAssignmentsMap(SharePointObjectNode spObject)
            {
                //we need to group by PrincipalId
                if (!_roleAssignmentMappings.ContainsKey(spObject.PermissionScopeID))
                {
                    return new Dictionary<int, List<SpObjectPermission>>();
                }
                //this is a workaround for duplicated values from the DB
                return new HashSet<SpObjectPermission>(_roleAssignmentMappings[spObject.PermissionScopeID])
                    .GroupBy(x => x.PrincipalID).ToDictionary(x => x.Key, x => x.ToList());
            }
            /// <summary>
            /// Adds an artificial site admin group under the node, but only for root webs and only
            /// when some admin data was loaded at all. Each admin of the object's site collection
            /// is filtered and mapped, and admins that are AAD or special groups have their
            /// membership expanded up to 30 levels deep. The group node itself is added only if at
            /// least one admin survives.
            /// </summary>
            private void buildSiteAdminTree(SharePointObjectNode rootObject, ObjectHierarchyTreeViewModel node)
            {
                if (!rootObject.IsRootWeb && !node.IsRootWeb)
                {
                    return;
                }
                if (_siteAdminLookup.Keys.Count < 1)
                {
                    return;
                }

                var siteAdminGroupNode = new PrincipalHierarchyTreeViewModel
                {
                    Name = siteAdminNodeName,
                    EntityType = EntityTypeEnum.Principal,
                    PrincipalType = PrincipalTypeEnum.SpGroup,
                    ArtificialGroupType = ArtificialGroupTypeEnum.Everyone,
                    DynamicPermissions = _fullControlMap,
                    GivenThrough = "Directly",
                    ParentSiteType = node.SiteType,
                    SiteID = rootObject.SiteID
                };

                siteAdminGroupNode.Actions = ActionsHelper.GetActions(siteAdminGroupNode, null, rootObject.HasUniqueRoleAssignments, _reportType);

                if (_siteAdminLookup.ContainsKey(rootObject.SiteID))
                {

                    foreach (var siteAdmin in _siteAdminLookup[rootObject.SiteID])
                    {
                        // With filterOnlyUsers true, groups are never filtered out here. Users are
                        // tested against the principal, sign-in, license and user-selection
                        // filters.
                        if (isPrincipalFilteredOut(siteAdmin.PrincipalID, siteAdmin.PrincipalType, siteAdmin, true))
                        {
                            continue;
                        }
                        var memberNode = buildAdminNode(rootObject, node, siteAdmin, siteAdminGroupNode);

                        // Only AAD group types and special groups are expanded into members. Other
                        // admin types are added as single nodes.
                        if (memberNode.PrincipalType.IsAadGroupType() || memberNode.PrincipalType == PrincipalTypeEnum.SpecialGroup)
                        {
                            // A false result means no member was kept. Such a group is then tested
                            // again with the full filter, which fails for groups under any active
                            // user-only filter, and it is dropped unless its name marks it as
                            // always visible.
                            if (!buildGroupMembershipTree(rootObject, memberNode, 30))
                            {
                                /// If the group is empty, we filter it out
                                if (isPrincipalFilteredOut(siteAdmin.PrincipalID, siteAdmin.PrincipalType, siteAdmin, false))
                                {
                                    if (!isAlwaysVisibleGroup(siteAdmin.Name, null))
                                    {
                                        continue;
                                    }
                                }
                            }
                        }

                        /// only add the node if the permission is not filtered out
                        siteAdminGroupNode.Children.Add(memberNode);
                    }
                }
                /// add the node only if it has children
                if (siteAdminGroupNode.Children.Any())
                {
                    node.Children.Add(siteAdminGroupNode);
                }
            }
            /// <summary>
            /// Maps the admin with AutoMapper and then overrides the fields tied to the admin group
            /// and the site in AfterMap. Actions are computed last so that they see the filled
            /// fields. The method is virtual so reports can shape admin nodes differently.
            /// </summary>
            protected virtual PrincipalHierarchyTreeViewModel buildAdminNode(SharePointObjectNode rootObject, ObjectHierarchyTreeViewModel node, SiteCollectionAdministratorInfo admin, PrincipalHierarchyTreeViewModel siteAdminGroupNode)
            {
                var memberNode = _mapper.Map<SiteCollectionAdministratorInfo, PrincipalHierarchyTreeViewModel>(admin, opt =>
                {
                    opt.AfterMap((src, dest) =>
                    {
                        dest.DynamicPermissions = _fullControlMap;
                        dest.GivenThrough = siteAdminGroupNode.Name;
                        dest.PrincipalParentType = siteAdminGroupNode.PrincipalType;
                        dest.PrincipalParentId = siteAdminGroupNode.DatabaseId;
                        dest.ParentSiteType = node.SiteType;
                        dest.SiteID = rootObject.SiteID;
                        dest.Actions = ActionsHelper.GetActions(dest, siteAdminGroupNode, rootObject.HasUniqueRoleAssignments, _reportType);
                    });
                });
                return memberNode;
            }

            /// <summary>
            /// Creates one node per principal that holds a role on the object's scope. Users are
            /// filtered first. Groups are expanded into members and kept if they have members, pass
            /// the full filter, or are always visible. Only the titles of kept principals go into
            /// PermissionLevelMap, so the dynamic columns list only levels that appear in the tree.
            /// </summary>
            protected virtual void buildPrincipalRoleAssignmentTree(SharePointObjectNode spObject, ObjectHierarchyTreeViewModel node)
            {
                // First we need to determine every possible role assignment on this node:
                // we need to group by PrincipalId
                Dictionary<int, List<SpObjectPermission>> permissions = getRoleAssignmentsMap(spObject);

                // Next we need to build the node for the principal to whom we assign role
                List<PrincipalHierarchyTreeViewModel> permissionPrincipalNodes = new List<PrincipalHierarchyTreeViewModel>();
                foreach (var permissionPrincipal in permissions.Keys)
                {
                    // Each group from getRoleAssignmentsMap has at least one entry, so the first
                    // element always exists. It supplies the principal type, the identity details
                    // and the login name used later.
                    List<SpObjectPermission> permissionPerPrincipal = permissions[permissionPrincipal].Distinct().ToList();
                    if (isPrincipalFilteredOut(permissionPrincipal, (PrincipalTypeEnum)permissionPerPrincipal[0].PrincipalTypeID, permissionPerPrincipal[0], true))
                    {
                        continue;
                    }

                    // We need to determine the combined permissions of the principal
                    Dictionary<string, JToken> permissionsLookup = new Dictionary<string, JToken>();
                    foreach (var p in permissionPerPrincipal)
                    {
                        // Every role title the principal holds maps to true. A title that appears
                        // more than once collapses into one key.
                        permissionsLookup[p.Title] = JToken.FromObject(true);
                    }
                    var principalNodePermission = permissionPerPrincipal.FirstOrDefault();
                    var principalPermissionRoleIds = permissionPerPrincipal.Select(x => x.ID).ToList();
                    PrincipalHierarchyTreeViewModel principalNode = buildDirectlyAssignedPrincipalNode(spObject, node, principalNodePermission, permissionsLookup, principalPermissionRoleIds);

                    var isNotEmptyGroupOrNotFilteredOut = true;
                    if (principalNode.PrincipalType != PrincipalTypeEnum.User)
                    {
                        // buildGroupMembershipTree runs first in this expression, so member nodes
                        // are attached even when a later check decides whether the group is kept.
                        // A group with no visible members is still kept if it passes the full
                        // filter, or if its login name or sharing link kind marks it as always
                        // visible.
                        isNotEmptyGroupOrNotFilteredOut = buildGroupMembershipTree(spObject, principalNode, 30) || !isPrincipalFilteredOut(principalNode.DatabaseId, principalNode.PrincipalType, principalNodePermission, false) ||
                            isAlwaysVisibleGroup(principalNodePermission.PrincipalUsername, principalNodePermission.GroupSharingLinkKindID);
                    }

                    if (isNotEmptyGroupOrNotFilteredOut)
                    {
                        // Add all principal permission names to the lookup for dynamic SP permissions names
                        foreach (var permissionRole in permissionPerPrincipal)
                        {
                            // For example, a kept principal holding "Edit" with role id 5 stores
                            // "Edit" → 5, and that later yields an "Edit" column.
                            PermissionLevelMap[permissionRole.Title] = permissionRole.ID;
                        }
                        permissionPrincipalNodes.Add(principalNode);
                    }
                }
                if (permissionPrincipalNodes.Any())
                {
                    // SharePoint groups come first, and then all other principals follow. Each
                    // band is sorted by name.
                    node.Children.AddRange(permissionPrincipalNodes.OrderBy(principal => principal.PrincipalType == PrincipalTypeEnum.SpGroup ? 0 : 1).ThenBy(principal => principal.Name));
                }
            }
            /// <summary>
            /// Builds a node from the principal's first assignment record and gives it the combined
            /// permissions and all of its role ids. For a sharing-link group, the name is replaced
            /// by the description of the link kind. The artificial type is set to SharingLinks,
            /// except for the external-users kind, which gets null.
            /// </summary>
            protected virtual PrincipalHierarchyTreeViewModel buildDirectlyAssignedPrincipalNode(SharePointObjectNode spObject, ObjectHierarchyTreeViewModel node, SpObjectPermission principalNodePermission, Dictionary<string, JToken> permissionsLookup, List<int> principalPermissionRoleIds)
            {
                PrincipalHierarchyTreeViewModel principalNode = new PrincipalHierarchyTreeViewModel();
                principalNode.Name = principalNodePermission.PrincipalName;
                principalNode.DatabaseId = principalNodePermission.PrincipalID;
                principalNode.PrincipalType = (PrincipalTypeEnum)principalNodePermission.PrincipalTypeID;
                principalNode.IsExternalUser = principalNodePermission.ExternalUser;
                principalNode.IsDeleted = principalNodePermission.IsDeleted;
                principalNode.SignInEnabled = principalNodePermission.AccountEnabled;
                principalNode.IsLicensed = principalNodePermission.IsLicensed;
                principalNode.Email = principalNodePermission.PrincipalEmail;
                principalNode.EntityType = EntityTypeEnum.Principal;
                principalNode.GivenThrough = "Directly";
                principalNode.DynamicPermissions = permissionsLookup;
                principalNode.PermissionRoleIDs = principalPermissionRoleIds;
                principalNode.GroupSharingLinkKindID = principalNodePermission.GroupSharingLinkKindID;
                principalNode.SharePointObjectId = spObject.ID;
                principalNode.ParentSiteType = node.SiteType;
                if (principalNodePermission.GroupSharingLinkKindID != null)
                {
                    var groupSharingLinkKind = (SharingLinkKindEnum)principalNodePermission.GroupSharingLinkKindID;
                    principalNode.ArtificialGroupType = groupSharingLinkKind != SharingLinkKindEnum.ExternalUsers ?
                        ArtificialGroupTypeEnum.SharingLinks : (ArtificialGroupTypeEnum?)null;
                    principalNode.Name = groupSharingLinkKind.GetDescription();
                }
                principalNode.Actions = ActionsHelper.GetActions(principalNode, node, spObject.HasUniqueRoleAssignments, _reportType);

                return principalNode;
            }
            /// <summary>
            /// Attaches members of the group and returns whether the group node has any children
            /// afterwards. Each nested call lowers depth by one, so starting from 30 the expansion
            /// stops after 30 levels, even when groups contain each other. Members come from the
            /// members lookup. The owners lookup is used only when the group has no member entry
            /// and is an AAD group type with a connected site.
            /// </summary>
            protected bool buildGroupMembershipTree(SharePointObjectNode spObject, PrincipalHierarchyTreeViewModel groupNode, int depth)
            {
                if (depth == 0) // stop the recursion if we are too deep inside the group hierarchy
                    return false;

                // If we want to hide the security group member structure -> we return here:
                bool showSecurityGroupMembers = _currentFilters.GetFilterValue<int>(BuiltinFilters.SecurityGroupMembersVisibilityFilter).FirstOrDefault() == (int)SecurityGroupMembersVisibilityEnum.ShowMembers;
                // FirstOrDefault yields the enum's default when the visibility filter is unset.
                // Security groups are therefore expanded only when the filter explicitly equals
                // ShowMembers.
                if (groupNode.PrincipalType == PrincipalTypeEnum.SecurityGroup && !showSecurityGroupMembers)
                {
                    return false;
                }

                IEnumerable<PrincipalWithHierarchyInfo> memberNodes;
                UnifiedGroupMemberTypeEnum? groupRoleType = null;
                if (this._groupMembersLookup.ContainsKey(groupNode.DatabaseId))
                {
                    memberNodes = this._groupMembersLookup[groupNode.DatabaseId].OrderBy(x => x.DisplayName);
                    groupRoleType = UnifiedGroupMemberTypeEnum.Member;
                }
                /// Owners are logged only for Group that have a team/channel/planner that is connected 
                /// NOTE: this happens only if we are specifically integrating with AAD DIRECTLY 
                /// Without this we are unable to get the group owners
                else if (groupNode.PrincipalType.IsAadGroupWithConnectedSiteType() && this._groupOwnersLookup.ContainsKey(groupNode.DatabaseId))
                {
                    memberNodes = this._groupOwnersLookup[groupNode.DatabaseId].OrderBy(x => x.DisplayName);
                    groupRoleType = UnifiedGroupMemberTypeEnum.Owner;
                }
                else
                {
                    memberNodes = new List<PrincipalWithHierarchyInfo>();
                }

                if (groupNode.GroupSharingLinkKindID == (int)SharingLinkKindEnum.OrganizationEdit ||
                    groupNode.GroupSharingLinkKindID == (int)SharingLinkKindEnum.OrganizationView)
                {
                    // Organization-wide edit and view links drop members whose AccountEnabled is
                    // false. Members with an unknown (null) status are kept.
                    memberNodes = memberNodes.Where(x => x.AccountEnabled != false);
                }

                foreach (var member in memberNodes)
                {
                    bool addGroupMemberNode = false;
                    // filterOnlyUsers is true here, so nested groups always get past this check.
                    // Whether they stay is decided by the second test below.
                    if (!isPrincipalFilteredOut(member.PrincipalID, member.PrincipalType, member, true))
                    {
                        var memberNode = buildGroupMemberNode(spObject, groupNode, member, groupRoleType);
                        if (memberNode.PrincipalType != PrincipalTypeEnum.User)
                        {
                            // A nested group stays if it has visible members of its own, passes
                            // the full filter, or has a name marked as always visible. Users that
                            // passed the filter are always added.
                            addGroupMemberNode = buildGroupMembershipTree(spObject, memberNode, depth - 1) || !isPrincipalFilteredOut(member.PrincipalID, member.PrincipalType, member, false) ||
                                isAlwaysVisibleGroup(member.Name, null);

                        }
                        else
                        {
                            addGroupMemberNode = true;
                        }
                        if (addGroupMemberNode)
                        {
                            groupNode.Children.Add(memberNode);
                        }
                    }
                }
                return groupNode.Children.Any();
            }

            /// <summary>
            /// The member inherits the group's DynamicPermissions dictionary instance, its
            /// ParentSiteType and its SiteID, because the member's access comes through that group.
            /// ParentConnectedUnifiedGroupId is looked up from the group's id through the unified
            /// group checker.
            /// </summary>
            protected virtual PrincipalHierarchyTreeViewModel buildGroupMemberNode(SharePointObjectNode spObject, PrincipalHierarchyTreeViewModel groupNode, PrincipalWithHierarchyInfo member, UnifiedGroupMemberTypeEnum? groupRoleType)
            {
                var memberNode = new PrincipalHierarchyTreeViewModel()
                {
                    DatabaseId = member.PrincipalID,
                    Name = member.DisplayName,
                    GivenThrough = groupNode.Name,
                    PrincipalType = member.PrincipalType,
                    IsExternalUser = member.ExternalUser,
                    IsDeleted = member.IsDeleted,
                    IsLicensed = member.IsLicensed,
                    SignInEnabled = member.AccountEnabled,
                    Email = member.Email,
                    EntityType = EntityTypeEnum.Principal,
                    DynamicPermissions = groupNode.DynamicPermissions,
                    SharePointObjectId = spObject.ID,
                    PrincipalParentId = groupNode.DatabaseId,
                    PrincipalParentType = groupNode.PrincipalType,
                    GroupRoleType = groupRoleType,
                    ParentConnectedUnifiedGroupId = _unifiedGroupPrincipalChecker.GetRelatedUnifiedGroupFromPrincipalId(groupNode.DatabaseId),
                    ParentSiteType = groupNode.ParentSiteType,
                    SiteID = groupNode.SiteID
                };

                memberNode.Actions = ActionsHelper.GetActions(memberNode, groupNode, spObject.HasUniqueRoleAssignments, _reportType);

                return memberNode;
            }

            /// <summary>
            /// The site type is resolved before mapping and set in AfterMap, ahead of the actions,
            /// so GetActions sees the final site type.
            /// </summary>
            private ObjectHierarchyTreeViewModel mapSpObjectsNodeToViewModel(SharePointObjectNode spNode)
            {
                var siteType = getSpObjectSiteType(spNode);
                return _mapper.Map<SharePointObjectNode, ObjectHierarchyTreeViewModel>(spNode, opt =>
                {
                    opt.AfterMap((src, dest) =>
                    {
                        dest.SiteType = siteType;
                        dest.Actions = ActionsHelper.GetActions(dest, _reportType);
                    });
                });
            }
            /// <summary>
            /// Objects whose site is missing from _siteInfosById are treated as team sites.
            /// Otherwise the site type stored for that site is returned.
            /// </summary>
            private SiteTypeEnum getSpObjectSiteType(SharePointObjectNode spObject)
            {
                if (!_siteInfosById.ContainsKey(spObject.SiteID))
                {
                    return SiteTypeEnum.TeamSite; // This type will actually bring back the complete data for a site
                }
                return _siteInfosById[spObject.SiteID].SiteType;
            }
            /// <summary>
            /// Method to determine whether we need to include the user x group into the final set of nodes
            /// </summary>
            protected virtual bool isPrincipalFilteredOut(int principalId, PrincipalTypeEnum principalType, IPrincipalFilterValues principalFilterValues, bool filterOnlyUsers)
            {
                //first we need to determine if the Principal is a user
                var isUserType = principalType == PrincipalTypeEnum.User;
                // When filterOnlyUsers is true, every non-user passes immediately. When it is
                // false, groups go through the filters too, and any active sign-in, license or
                // user-selection filter excludes them, because those filters describe users only.
                if (!isUserType && filterOnlyUsers)
                {
                    return false;
                }

                var principalFilter = _currentFilters.GetFilterValue<int>(BuiltinFilters.PrincipalsFilter);
                // The principals filter excludes a principal only when a specific, non-empty
                // subset is chosen that does not contain this id. Select-all or an empty selection
                // lets everyone pass.
                if (!principalFilter.IsAllSelected && principalFilter.Any() && !principalFilter.Contains(principalId))
                {
                    return true;
                }

                var signInStatusFilter = _currentFilters.GetFilterValue<SignInStatusFilterEnum>(BuiltinFilters.SignInStatusFilter);
                var signInStatusFilterValue = signInStatusFilter.FirstOrDefault();

                // An unknown sign-in status passes both one-sided settings. For example, with
                // EnabledAccounts only an AccountEnabled of false is excluded, and with
                // DisabledAccounts only true is excluded. A null value is kept in both cases.
                if (signInStatusFilter.HasValidSelection && signInStatusFilterValue != SignInStatusFilterEnum.BothSignInStatuses)
                {
                    // if the filter is set and the principal is not a user type, skip it
                    if (!isUserType ||
                            (signInStatusFilterValue == SignInStatusFilterEnum.EnabledAccounts && principalFilterValues.AccountEnabled == false) ||
                            (signInStatusFilterValue == SignInStatusFilterEnum.DisabledAccounts && principalFilterValues.AccountEnabled != null && principalFilterValues.AccountEnabled.Value == true)
                        )
                    {
                        return true;
                    }
                }

                var licenseStatusFilter = _currentFilters.GetFilterValue<LicenseStatusFilterEnum>(BuiltinFilters.LicenseStatusSimpleFilter);
                var licenseStatusValue = licenseStatusFilter.FirstOrDefault();
                // Like the sign-in check, an unknown license state (null) is never excluded.
                // Licensed excludes only users marked false, and Unlicensed excludes only users
                // marked true.
                if (licenseStatusFilter.HasValidSelection && licenseStatusValue != LicenseStatusFilterEnum.AllLicensingStates)
                {
                    // if the filter is set and the principal is not a user type, skip it
                    if (!isUserType || (
                            (licenseStatusValue == LicenseStatusFilterEnum.Licensed && principalFilterValues.IsLicensed != null
                            && principalFilterValues.IsLicensed.Value == false) ||
                            (licenseStatusValue == LicenseStatusFilterEnum.Unlicensed && principalFilterValues.IsLicensed != null
                            && principalFilterValues.IsLicensed.Value == true)
                        ))
                    {
                        return true;
                    }
                }

                var userSelectionFilter = _currentFilters.GetFilterValue<UserSelectionFilterEnum>(BuiltinFilters.UserSelectionFilter);
                var userSelectionVal = userSelectionFilter.FirstOrDefault();
                // Members excludes external users and Guests excludes internal ones.
                // BothUsersAndGuests, or no valid selection, applies no restriction.
                if (userSelectionFilter.HasValidSelection &&
                        userSelectionVal != UserSelectionFilterEnum.BothUsersAndGuests)
                {
                    // if the filter is set to external or internal users, and the principal is not a user type, skip it
                    if (!isUserType ||
                            (userSelectionVal == UserSelectionFilterEnum.Members && principalFilterValues.ExternalUser) ||
                            (userSelectionVal == UserSelectionFilterEnum.Guests && !principalFilterValues.ExternalUser)
                        )
                        return true;

                }
                return false;
            }
            /// <summary>
            /// Returns true for groups that are shown even when they have no visible members. These
            /// are sharing links of the anyone, people, flexible or form-validation kinds, and
            /// groups whose login name contains one of the two substrings tested below, compared
            /// case-insensitively.
            /// </summary>
            protected virtual bool isAlwaysVisibleGroup(string loginName, int? groupSharingLinkKind)
            {
                if (groupSharingLinkKind != null)
                {
                    if (groupSharingLinkKind == (int)SharingLinkKindEnum.AnyoneWithTheLink ||
                        groupSharingLinkKind == (int)SharingLinkKindEnum.PeopleWithTheLink ||
                        groupSharingLinkKind == (int)SharingLinkKindEnum.Flexible ||
                        groupSharingLinkKind == (int)SharingLinkKindEnum.Formvalidation)
                    {
                        return true;
                    }
                }
                /// if its everyone group and we want to show all users -> we need to force show it, as this is how Site Admins are added by default
                return loginName.Contains("rolemanager|spo-grid-all-users", StringComparison.OrdinalIgnoreCase) &&
                    _currentFilters.GetFilterValue<UserSelectionFilterEnum>(BuiltinFilters.UserSelectionFilter).FirstOrDefault() != UserSelectionFilterEnum.Guests ||
                    // also if it is for all authenticated users:
                    loginName.Contains("c:0(.s|true", StringComparison.OrdinalIgnoreCase);
            }
        }
        #endregion
    }
}
