/*
 * Builds the permissions tree for one SharePoint object chosen through the tenant, site collection
 * and object filters. loadDataInternal reads those filters and fetches the object's permission
 * rows and the site admins. It also fetches members of the group principals involved and owners of
 * some of those members, then passes everything to transformToUserOnlyPermissionsTreeViewModel.
 * That method merges rows per principal, adds a Site Admins node for a root web, and expands
 * groups into nested members and owners through buildPermissionSubTree. It then sorts the nodes
 * and attaches action commands; the object id and full control map it reads are set in fields by
 * loadDataInternal, so it must run after that.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Extensions;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Business.Utilities.Extensions;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PrincipalWithHierarchyInfo = MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy.PrincipalWithHierarchyInfo;

namespace MivaVex.SecurityManager.Reports.PermissionReports
{
    [ReportDescriptor(ReportTypeEnum.PermissionReport, "Permissions", "", new ReportTagEnum[] { })]
    public class PermissionsReport : ReportBase<UserPermissionsTreeViewModel, TreeListData>
    {
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        private readonly ISiteService _siteService;
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;
        private readonly IPrincipalRepository _principalRepository;
        private readonly IMapper _mapper;

        // Set from the SharePoint objects filter in loadDataInternal and read later by the
        // transform, both to look the object up and to stamp each top-level node's
        // SharePointObjectId.
        private int _selectedObjectId;
        private int _tenantId;
        // Site collection taken from the filter; it drives the full control map and the site admin
        // lookup.
        protected int _siteId;


        // Filled on each load; the transform reads only its first key, as the Site Admins node's
        // PermissionRoles, which is null when the map has no keys.
        private Dictionary<string, Newtonsoft.Json.Linq.JToken> FullControlPermissionMap { get; set; }

        public PermissionsReport(
            ISiteService siteService,
            ITenantRepository tenantRepository,
            ISharePointObjectsRepository sharePointObjectsRepository,
            IUnifiedGroupsRepository unifiedGroupsRepository,
            IPrincipalRepository principalRepository,
            IMapper mapper) : base(tenantRepository)
        {
            _siteService = siteService;
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _unifiedGroupsRepository = unifiedGroupsRepository;
            _principalRepository = principalRepository;
            _mapper = mapper;
        }

        protected override async Task<TreeListData> loadDataInternal()
        {
            // Only the first selected tenant is used; with nothing selected FirstOrDefault yields
            // 0, and the same holds for the object and site filters below.
            _tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();

            var unifiedGroups = await _unifiedGroupsRepository.GetUnifiedGroupsByTenantIdAsync(
            _tenantId,
            PointUserPermissionsBase<PointUserGroupPermissions>.GetGlobalReadPermissions(),
            _cancellationToken);

            // Wraps the tenant's unified groups so buildPermissionSubTree can find connection info
            // by group id.
            UnifiedGroupsChecker unifiedGroupPrincipalChecker = new UnifiedGroupsChecker(unifiedGroups);

            _selectedObjectId = _currentFilters.GetFilterValue<int>(BuiltinFilters.SharePointObjectsFilter).FirstOrDefault();
            _siteId = _currentFilters.GetFilterValue<int>(BuiltinFilters.SiteCollectionsFilter).FirstOrDefault();

            FullControlPermissionMap = await _siteService.GetFullControlPermissionMapForSiteId(_siteId);
            // The rows can hold several entries for one principal; the flag for unique role
            // assignments is later passed to ActionsHelper for every node.
            var (permissionData, spoHasUniqueRoleAssignments) = await _sharePointObjectsRepository.GetObjectPermissionsAsync(_tenantId, _selectedObjectId, _cancellationToken);

            HashSet<int> groupIds = new HashSet<int>();
            // Every non-user principal is treated as a group whose members must be fetched; user
            // rows need no expansion.
            foreach (var permission in permissionData)
            {
                if (permission.PrincipalTypeID != (int)PrincipalTypeEnum.User)
                {
                    groupIds.Add(permission.PrincipalID);
                }
            }

            // IsAllSelected leaves the type and status filters unrestricted when fetching members
            // and owners.
            var allSelectedFilter = new FilterValue<int>()
            {
                IsAllSelected = true
            };
            var siteAdmins = new HashSet<SiteCollectionAdministratorInfo>(await _siteService.GetSiteAdministrators(_tenantId, _siteId));
            // Admins that are AAD groups or circles are expanded like permission groups, so their
            // ids join groupIds.
            var siteAdminGroups = siteAdmins.Where(sa => sa.PrincipalType.IsAadGroupType() || sa.PrincipalType == PrincipalTypeEnum.Circle);

            groupIds = new HashSet<int>(groupIds.Union(siteAdminGroups.Select(sg => sg.PrincipalID)));

            // One repository call fetches members for all collected groups at once.
            var groupMembersLookup = await createGroupMembersLookup(_tenantId, allSelectedFilter, allSelectedFilter, groupIds);
            // Owners are fetched only for member entries that are AAD groups with a connected site
            // and whose name ends in "_o".
            var modernGroupIds = groupMembersLookup.Values.SelectMany(groups => groups.Where(x => x.PrincipalType.IsAadGroupWithConnectedSiteType() && x.Name.EndsWith("_o"))
                                                        .Select(x => x.PrincipalID));

            var groupOwnersLookup = await createGroupOwnersLookup(_tenantId, allSelectedFilter, allSelectedFilter, new HashSet<int>(modernGroupIds));

            return await transformToUserOnlyPermissionsTreeViewModel(permissionData.ToList(), groupMembersLookup, groupOwnersLookup, siteAdmins, unifiedGroupPrincipalChecker, spoHasUniqueRoleAssignments);
        }

        // Groups owner entries by ParentID, one set per parent; entries without a ParentID are
        // dropped.
        private async Task<Dictionary<int, HashSet<PrincipalWithHierarchyInfo>>> createGroupOwnersLookup(int tenantId, FilterValue<int> principalIds, FilterValue<int> principalStatusIds, HashSet<int> groupIds)
        {
            Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> groupOwnersLookup = new Dictionary<int, HashSet<PrincipalWithHierarchyInfo>>();
            var owners = (await _principalRepository.GetGroupOwners(tenantId, groupIds.ToArray(), principalIds, principalStatusIds, _cancellationToken));

            foreach (var owner in owners)
            {
                if (owner.ParentID.HasValue)
                {
                    if (!groupOwnersLookup.ContainsKey(owner.ParentID.Value))
                    {
                        groupOwnersLookup[owner.ParentID.Value] = new();
                    }
                    groupOwnersLookup[owner.ParentID.Value].Add(owner);
                }
            }
            return groupOwnersLookup;
        }

        // buildPermissionSubTree finds a group's children by that group's DatabaseId, so a nested
        // group expands only when this result also holds entries whose ParentID is the nested
        // group's id.
        private async Task<Dictionary<int, HashSet<PrincipalWithHierarchyInfo>>> createGroupMembersLookup(int tenantId, FilterValue<int> principalTypes, FilterValue<int> principalStatusIds, HashSet<int> groupIds)
        {
            Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> groupMembersLookup = new Dictionary<int, HashSet<PrincipalWithHierarchyInfo>>();
            var members = (await _principalRepository.GetGroupMembers(tenantId, groupIds.ToArray(), principalTypes, principalStatusIds, _cancellationToken));

            foreach (var member in members)
            {
                if (member.ParentID.HasValue)
                {
                    if (!groupMembersLookup.ContainsKey(member.ParentID.Value))
                    {
                        groupMembersLookup[member.ParentID.Value] = new();
                    }
                    groupMembersLookup[member.ParentID.Value].Add(member);
                }
            }
            return groupMembersLookup;
        }

        /// <summary>
        /// Used for adding action commands to Tree view and Grid representations
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="parent"></param>
        /// <param name="spoHasUniquePermissions"></param>
        public virtual void ApplyActionCommandsRecursively(IEnumerable<UserPermissionsTreeViewModel> nodes, UserPermissionsTreeViewModel parent, bool spoHasUniquePermissions)
        {
            // Top-level nodes get a null parent and each child is handled with its own node as
            // parent, so ActionsHelper always sees the immediate parent. The root node itself is
            // never passed here and gets no actions.
            foreach (var node in nodes)
            {
                node.Actions = ActionsHelper.GetActions(node, parent, spoHasUniquePermissions, ReportType);
                ApplyActionCommandsRecursively(node.Children.Cast<UserPermissionsTreeViewModel>(), node, spoHasUniquePermissions);
            }
        }

        private async Task<UserPermissionsTreeViewModel> transformToUserOnlyPermissionsTreeViewModel(
            List<SpObjectPermission> permissionData,
            Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> groupMembersLookup,
            Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> groupOwnersLookup,
            HashSet<SiteCollectionAdministratorInfo> admins,
            UnifiedGroupsChecker unifiedGroupPrincipals,
            bool spoHasUniqueRoleAssignments)
        {
            // Synthetic container that is returned as the tree; only its children carry permission
            // data.
            var root = new UserPermissionsTreeViewModel
            {
                DatabaseId = -1,
                Name = "root"
            };


            // Uses CancellationToken.None, so this lookup does not follow the report's
            // cancellation token.
            var spObject = (await _sharePointObjectsRepository.GetSharePointObjectByIdAsync(new[] { _selectedObjectId }, CancellationToken.None)).FirstOrDefault();
            // The Site Admins node is built only for the root web, from admins of the selected
            // site collection. spObject comes from FirstOrDefault, so an id that finds no object
            // builds no such node.
            if (spObject?.IsRootWeb == true)
            {
                // add admins object as the first item - special case
                var siteAdminsGroup = new UserPermissionsTreeViewModel
                {
                    DatabaseId = -1,
                    EntityType = EntityTypeEnum.User,
                    PrincipalType = PrincipalTypeEnum.SharePointGroup,
                    ArtificialGroupType = ArtificialGroupTypeEnum.SiteAdmins,
                    Username = "Site Admins",
                    Name = "Site Admins",
                    PermissionRoles = FullControlPermissionMap.Keys.FirstOrDefault(),
                };

                // Group or circle admins get member subtrees starting at depth 0; user admins stay
                // leaves.
                foreach (var admin in admins)
                {
                    var adminNode = _mapper.Map<SiteCollectionAdministratorInfo, UserPermissionsTreeViewModel>(admin);
                    if (adminNode.PrincipalType.IsAadGroupType() || adminNode.PrincipalType == PrincipalTypeEnum.Circle)
                    {
                        buildPermissionSubTree(adminNode, groupMembersLookup, groupOwnersLookup, unifiedGroupPrincipals, 0);
                    }
                    siteAdminsGroup.Children.Add(adminNode);
                }
                root.Children.Add(siteAdminsGroup);
            }

            // Dictionary to store unique principals and their aggregated permissions
            var permissionsLookup = new Dictionary<int, List<SpObjectPermission>>();
            // Groups rows by PrincipalID so each principal yields a single node.
            for (int i = 0; i < permissionData.Count; i++)
            {
                var current = permissionData[i];
                if (!permissionsLookup.ContainsKey(current.PrincipalID))
                {
                    permissionsLookup[current.PrincipalID] = new List<SpObjectPermission>();
                }
                permissionsLookup[current.PrincipalID].Add(current);
            }

            // Build the permission tree, now merging permissions per principal
            foreach (var kvp in permissionsLookup)
            {
                var principalData = kvp.Value.FirstOrDefault(); // basic data for principal
                // For one principal with rows titled Read, Edit and Read this gives "Read, Edit",
                // while roleIds keeps every row's ID, three here.
                var aggregatedRoles = string.Join(", ", kvp.Value.Select(x => x.Title).Distinct());
                var roleIds = kvp.Value.Select(x => x.ID).ToList();

                // Create the node, merging roles and IDs
                var treeNode = _mapper.Map<UserPermissionsTreeViewModel>(principalData);
                treeNode.PermissionRoles = aggregatedRoles;
                treeNode.PermissionRoleIDs = roleIds; // Store all related role IDs
                treeNode.SharePointObjectId = _selectedObjectId;

                // A sharing-link group is renamed to its kind's description before its subtree is
                // built, so its members' GivenThrough shows that description; kind None clears
                // ArtificialGroupType.
                if (principalData.GroupSharingLinkKindID != null)
                {
                    var sharingLinkKind = (SharingLinkKindEnum)(principalData.GroupSharingLinkKindID);
                    treeNode.ArtificialGroupType = sharingLinkKind != SharingLinkKindEnum.None ? ArtificialGroupTypeEnum.SharingLinks : null;
                    treeNode.Name = sharingLinkKind.GetDescription();
                }

                if (principalData.PrincipalTypeID != (int)PrincipalTypeEnum.User)
                {
                    buildPermissionSubTree(treeNode, groupMembersLookup, groupOwnersLookup, unifiedGroupPrincipals, 0);
                    // For anonymous and organization edit links, members whose SignInEnabled is
                    // false are dropped; null counts as enabled and is kept.
                    if (principalData.GroupSharingLinkKindID != null && (principalData.GroupSharingLinkKindID == (int)SharingLinkKindEnum.AnonymousEdit ||
                                                                         principalData.GroupSharingLinkKindID == (int)SharingLinkKindEnum.OrganizationEdit))
                    {
                        treeNode.Children = treeNode.Children.Cast<UserPermissionsTreeViewModel>()
                                                                        .Where(x => x.SignInEnabled != false)
                                                                        .OrderBy(x => x.PrincipalType).ThenBy(x => x.Name).ToList<TreeListData>();
                    }
                    else
                    {
                        treeNode.Children = treeNode.Children.Cast<UserPermissionsTreeViewModel>().OrderBy(x => x.PrincipalType).ThenBy(x => x.Name).ToList<TreeListData>();
                    }

                }

                root.Children.Add(treeNode);
            }

            // Every root child, the Site Admins node included, is ordered by PrincipalType and
            // then Name.
            root.Children = root.Children.Cast<UserPermissionsTreeViewModel>().OrderBy(x => x.PrincipalType).ThenBy(x => x.Name).ToList<TreeListData>();
            ApplyActionCommandsRecursively(root.Children.Cast<UserPermissionsTreeViewModel>(), null, spoHasUniqueRoleAssignments);

            return root;
        }

        // Adds the members of parentTreeNode as children, found under its DatabaseId. Each child
        // inherits the parent's PermissionRoles and SharePointObjectId, and gets the parent's Name
        // as GivenThrough. The depth limit ends a group nested inside itself after 32 levels
        // instead of recursing without end.
        private void buildPermissionSubTree(UserPermissionsTreeViewModel parentTreeNode, Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> groupMembersLookup, Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> groupOwnersLookup, UnifiedGroupsChecker unifiedGroupPrincipals, int currentDepth, int maxDepth = 32)
        {
            // A group with no lookup entry, or a call already at maxDepth, adds nothing.
            if (!groupMembersLookup.ContainsKey(parentTreeNode.DatabaseId) || currentDepth >= maxDepth)
            {
                return;
            }

            foreach (var member in groupMembersLookup[parentTreeNode.DatabaseId])
            {
                var childTreeNode = _mapper.Map<UserPermissionsTreeViewModel>(member);
                childTreeNode.PermissionRoles = parentTreeNode.PermissionRoles;
                childTreeNode.GivenThrough = parentTreeNode.Name;
                childTreeNode.SharePointObjectId = parentTreeNode.SharePointObjectId;

                // Only non-user members are expanded further.
                if (member.PrincipalType != PrincipalTypeEnum.User)
                {
                    buildPermissionSubTree(childTreeNode, groupMembersLookup, groupOwnersLookup, unifiedGroupPrincipals, currentDepth + 1, maxDepth);

                    if (groupOwnersLookup.ContainsKey(member.PrincipalID))
                    {
                        // Passing groupOwnersLookup as the members lookup adds the group's owners
                        // as further children of the same node, and owners that are groups are
                        // then expanded from the owners lookup too.
                        buildPermissionSubTree(childTreeNode, groupOwnersLookup, groupOwnersLookup, unifiedGroupPrincipals, currentDepth + 1, maxDepth);
                    }
                    // Sorted after both passes, so members and owners end up interleaved by
                    // PrincipalType and then Name.
                    childTreeNode.Children = childTreeNode.Children.Cast<UserPermissionsTreeViewModel>().OrderBy(x => x.PrincipalType).ThenBy(x => x.Name).ToList<TreeListData>();
                }

                // When the parent is an AAD group with a connected site that the checker knows,
                // each child records the connected group id and its role type.
                if (parentTreeNode.PrincipalType.IsAadGroupWithConnectedSiteType())
                {
                    if (unifiedGroupPrincipals.TryGetUnifiedGroupPrincipalInfo(parentTreeNode.DatabaseId, out Business.Utilities.UnifiedGroupPrincipalInfo info))
                    {
                        childTreeNode.ParentConnectedUnifiedGroupId = info.ConnectedUnifiedGroupId;
                        childTreeNode.RoleType = info.RoleType;
                    }
                }

                parentTreeNode.Children.Add(childTreeNode);
            }
        }


    }
}
