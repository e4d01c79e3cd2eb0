/*
 * Builds a tree with one node for each security group the user may see, holding the group's
 * owners, its members (expanded through nested groups) and its SharePoint permission assignments.
 * loadDataInternal reads the tenant and group filters and keeps only the selected groups the
 * security context grants. It then sets up the member cache and the special-group name set, and
 * passes the groups to populateGroupsWithDataAsync. That method loads sites, permission
 * assignments, object mappings and admin flags once for all groups. It then builds each group's
 * subtree, using getGroupMembersOrOwnersAsync to recurse into nested groups.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.UserAccessManager;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SecurityGroup;
using MivaVex.SecurityManager.Business.Exceptions;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.GroupsAndTeamsReports
{
    [ReportDescriptor(ReportTypeEnum.GroupAccessDetails, "Group Access", "$Resources:Business,Reports.ReportDescription.GroupAccessDetails",
        ReportTagEnum.GovernanceKit, ReportTagEnum.RiskAssessment)]
    public class GroupAccessReport : PrincipalAccessReportBase<FlatTreeListData, FlatTreeListData>
    {
        private readonly ISecurityGroupsRepository _securityGroupsRepository;

        /// <summary>
        /// Created on the first load and kept for later loads, so it stays bound to the tenant id
        /// of that first load.
        /// </summary>
        protected SecurityGroupMembersCache _securityGroupMembersCache;
        /// <summary>
        /// Rebuilt on every load before any node is created, because each ActionsHelper.GetActions
        /// call in this class reads it.
        /// </summary>
        private HashSet<string> _specialSecurityGroups;

        public GroupAccessReport(ITenantRepository tenantRepository, ISitesRepository sitesRepository, IPrincipalRepository principalRepository, ISharePointObjectsRepository sharePointObjectsRepository, ISecurityGroupsRepository securityGroupsRepository, IMapper mapper)
            : base(tenantRepository, sitesRepository, principalRepository, sharePointObjectsRepository, mapper)
        {
            this._securityGroupsRepository = securityGroupsRepository;

            // The group filter is registered with DisableAllFilterSelectionMode set; the tenant
            // filter uses default settings.
            this.registerFilter(BuiltinFilters.SecurityGroupsFilter, new FilterSettings
            {
                Properties =
                {
                    DisableAllFilterSelectionMode = true
                }
            });
            registerFilter(BuiltinFilters.TenantsFilter);
        }

        protected override List<SecurityManager.Base.Reports.ColumnDefinition> generateReportColumnDefinitions(Type dataType = null)
        {
            // The dataType argument is ignored, so export columns always come from
            // GroupAccessExportViewModel rather than from the tree node types.
            return base.generateReportColumnDefinitions(typeof(GroupAccessExportViewModel));
        }

        protected override async Task<FlatTreeListData> loadDataInternal()
        {
            var root = new FlatTreeListData();

            // With no tenant selected, FirstOrDefault yields 0, and that id is used for every
            // query below.
            int tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var selectedGroupIds = _currentFilters.GetThrottledFilterValue<int>(BuiltinFilters.SecurityGroupsFilter, out var throttleState).ToList();

            var securityGroupsUserIsOwner = _securityContext.GetAadGroupPermissions(tenantId).IntersectWith(selectedGroupIds);
            markAsThrottled(throttleState);

            // The cache is created once with the tenant id of the first load, and later loads
            // reuse it.
            if (_securityGroupMembersCache == null)
            {
                _securityGroupMembersCache = new SecurityGroupMembersCache(tenantId, _principalRepository, false);
            }

            var specialSecurityGroups = await _principalRepository.GetSpecialSecurityGroups(tenantId, _cancellationToken);
            // Display names are compared case-insensitively, so "Everyone" and "everyone" count as
            // the same special group.
            _specialSecurityGroups = new HashSet<string>(specialSecurityGroups.Select(sg => sg.DisplayName), StringComparer.OrdinalIgnoreCase);


            var groupNodeList = new List<FlatTreeListData>();
            var groups = await _securityGroupsRepository.GetSpecificGroups(tenantId, securityGroupsUserIsOwner.DatabaseIdsWithPermissions.ToList(), _cancellationToken);
            // Groups are ordered by PrincipalName before building, so top-level nodes appear in
            // name order.
            groupNodeList.AddRange(await populateGroupsWithDataAsync(tenantId, groups.OrderBy(x => x.PrincipalName)));


            root.Children.AddRange(groupNodeList);
            return root;
        }

        /// <summary>
        /// Builds one view per group; groups without a PrincipalID get only a name and actions,
        /// with DatabaseId 0 and no children.
        /// </summary>
        private async Task<List<GroupAccessGroupsView>> populateGroupsWithDataAsync(int tenantId, IEnumerable<SecurityGroupData> groups)
        {
            var groupViews = new List<GroupAccessGroupsView>();

            var sites = await _sitesRepository.GetAllBasicSiteInfosByIdAsync(tenantId, _cancellationToken);
            // Only sites with a SharePointObjectID are kept, and their keys become the site id set
            // for every later query.
            var siteInfos = sites.Where(map => map.Value.SharePointObjectID != null).ToDictionary(map => map.Key, map => map.Value);

            List<int> siteIds = siteInfos.Keys.ToList();
            var specificSecurityGroups = groups.Where(x => x.PrincipalID != null).ToList();

            // Members and owners principals are gathered with all assigned groups that have a
            // database id, so one repository round trip covers permissions and admin checks for
            // all of them.
            HashSet<int> principals = new HashSet<int>(groups.Where(x => x.MembersPrincipalID != null).Select(x => x.MembersPrincipalID.Value));
            principals.AddRange(groups.Where(x => x.OwnersPrincipalID != null).Select(x => x.OwnersPrincipalID.Value).ToList());
            principals.AddRange(specificSecurityGroups.Where(x => x.PrincipalID != null).Select(x => x.PrincipalID.Value).ToList());

            // Result is keyed by principal id and limited to the kept sites; each group's own
            // PrincipalID is later used to look up its assignments here.
            var groupPermissionAssignmentsMap = await _principalRepository.GetUserPermissionAssignments(tenantId, new FilterValue<int>(siteIds), principals, _cancellationToken);
            // Only the site collection ids named in some assignment are sent for object mapping,
            // so sites with no assignments are not loaded.
            var affectedSPObjectIds = new HashSet<int>(groupPermissionAssignmentsMap.Values.SelectMany(assMap => assMap.Select(a => a.SiteCollectionID)));
            var sharePointObjectsMappings = await _sharePointObjectsRepository.GetOnlyUniqueItemsMappedStructureAsync(tenantId, affectedSPObjectIds.ToList(), ContentLevelDisplayEnum.AllObjects, _cancellationToken);

            // Admin flags for every gathered principal across all kept sites are fetched once and
            // shared by all groups.
            var siteAdminsMap = await _sitesRepository.CheckIfUsersAreAdministrators(tenantId, siteIds, principals, _cancellationToken);

            foreach (var group in groups)
            {
                // A principal of type List becomes Cloud whatever its Type; otherwise a null Type
                // falls back to SharePoint.
                var groupType = group.PrincipalTypeID == PrincipalTypeEnum.List ? SecurityGroupTypeEnum.Cloud : group.Type ?? SecurityGroupTypeEnum.SharePoint;

                var newGroupView = new GroupAccessGroupsView
                {
                    Name = group.PrincipalName,
                    DatabaseId = group.PrincipalID ?? 0,
                    PrincipalType = group.PrincipalTypeID,
                    GroupType = groupType
                };
                newGroupView.Actions = ActionsHelper.GetActions(newGroupView, ReportType, _specialSecurityGroups);

                if (group.PrincipalID != null)
                {
                    if (group.OwnersPrincipalID != null)
                    {
                        var ownersGroup = new GroupAccessGroupsView
                        {
                            Name = "Group Owners",
                            PrincipalType = PrincipalTypeEnum.List,
                            DatabaseId = group.PrincipalID.Value,
                            ArtificialGroupType = ArtificialGroupTypeEnum.GroupOwners
                        };
                        // DatabaseId is first set to the group's own id, then replaced here, so
                        // owners are looked up under OwnersPrincipalID.
                        ownersGroup.DatabaseId = group.OwnersPrincipalID.Value;
                        // The parent's group type is copied so that Actions and the
                        // imaginary-group check in getGroupMembersOrOwnersAsync use it.
                        ownersGroup.GroupType = newGroupView.GroupType;
                        ownersGroup.Actions = ActionsHelper.GetActions(ownersGroup, ReportType, _specialSecurityGroups);

                        // Each owners or members node gets a new path set, so repeated nested
                        // groups are suppressed only within that node's own subtree.
                        await getGroupMembersOrOwnersAsync(ownersGroup, new HashSet<int>(), true, true);

                        // An owners node with no members found is left out of the tree.
                        if (ownersGroup.Children.Count > 0)
                        {
                            newGroupView.Children.Add(ownersGroup);
                        }
                    }

                    var membersGroup = new GroupAccessGroupsView
                    {
                        Name = "Group Members",
                        PrincipalType = PrincipalTypeEnum.List,
                        DatabaseId = group.PrincipalID.Value,
                        ArtificialGroupType = ArtificialGroupTypeEnum.GroupMembers
                    };

                    // With a dedicated members principal, nested groups are shown as
                    // CloudSecurityGroup.
                    if (group.MembersPrincipalID != null)
                    {
                        membersGroup.DatabaseId = group.MembersPrincipalID.Value;
                        membersGroup.GroupType = newGroupView.GroupType;
                        membersGroup.Actions = ActionsHelper.GetActions(membersGroup, ReportType, _specialSecurityGroups);
                        await getGroupMembersOrOwnersAsync(membersGroup, new HashSet<int>(), true);

                        if (membersGroup.Children.Count > 0)
                        {
                            newGroupView.Children.Add(membersGroup);
                        }
                    }
                    else
                    {
                        // Without a members principal, members are looked up under the group's own
                        // PrincipalID and nested children keep their own principal type. In this
                        // branch the node's GroupType and Actions stay unset.
                        await getGroupMembersOrOwnersAsync(membersGroup, new HashSet<int>(), false);

                        if (membersGroup.Children.Count > 0)
                        {
                            newGroupView.Children.Add(membersGroup);
                        }
                    }

                    // The group's own principal assignments are what become its permission
                    // subtree.
                    var userAssignments = groupPermissionAssignmentsMap[group.PrincipalID.Value];
                    HashSet<int> affectedSPObjectIdsForGroupPS = new HashSet<int>(userAssignments.Select(ass => ass.SiteCollectionID));
                    var assignmentsObjectModel = buildUsersSpObjectTreeAsync(newGroupView, userAssignments, affectedSPObjectIdsForGroupPS,
                        sharePointObjectsMappings, siteInfos);

                    // Admin data is merged into the object tree built from the shared mappings and
                    // site infos. An empty result marks the group "No Permissions", otherwise
                    // PermissionRoles is an empty string.
                    assignmentsObjectModel = appendAdminDataToPermissionNodes(newGroupView, siteIds, assignmentsObjectModel, siteAdminsMap, siteInfos);
                    newGroupView.PermissionRoles = assignmentsObjectModel.Children.Count > 0 ? "" : "No Permissions";
                    newGroupView.Children.AddRange(assignmentsObjectModel.Children);

                    // The entry is dropped from the shared map once its subtree has been built.
                    groupPermissionAssignmentsMap.Remove(group.PrincipalID.Value);
                }

                groupViews.Add(newGroupView);
            }

            return groupViews;
        }

        /// <summary>
        /// Adds the direct user members or owners of parentGroup as leaves, then adds nested groups
        /// and recurses into them, using parentGroup.DatabaseId as the cache key.
        /// </summary>
        private async Task getGroupMembersOrOwnersAsync(GroupAccessGroupsView parentGroup, HashSet<int> currentChildrenPath,
            bool useSecurityGroupPrincipalType, bool getOwners = false)
        {
            var roleType = getOwners ? UnifiedGroupMemberTypeEnum.Owners : UnifiedGroupMemberTypeEnum.Members;
            // Counts as imaginary only for an artificial owners or members node whose type is
            // SharePoint or SPListUnified. Actions for its children are then derived from the
            // artificial type instead of the group type.
            var isParentImaginaryGroup = parentGroup.ArtificialGroupType != null &&
                                         (parentGroup.GroupType == SecurityGroupTypeEnum.SharePoint || parentGroup.GroupType == SecurityGroupTypeEnum.SPListUnified);
            var groupMembersOrOwners = getOwners ? (await _securityGroupMembersCache.GetSecurityGroupOwners(parentGroup.DatabaseId)).ToList()
                : (await _securityGroupMembersCache.GetSecurityGroupMembers(parentGroup.DatabaseId)).ToList();

            // Only entries whose ParentID equals this node's id are taken, so entries for other
            // parents in the returned list are ignored at this level.
            var securityGroupUserPSs = groupMembersOrOwners.Where(x => x.ParentID == parentGroup.DatabaseId && x.PrincipalType == PrincipalTypeEnum.User)
                .Select(x => new UserAccessPrincipalViewModel
                {
                    Name = x.DisplayName,
                    EntityType = EntityTypeEnum.EffectivePermissions,
                    PrincipalType = x.PrincipalType,
                    DatabaseId = x.PrincipalID,
                    IsDeleted = x.IsDeleted,
                    SignInEnabled = x.AccountEnabled,
                    PrincipalParentId = parentGroup.DatabaseId,
                    RoleType = roleType,
                    Actions = ActionsHelper.GetActions(isParentImaginaryGroup ? (object)parentGroup.ArtificialGroupType : parentGroup.GroupType, ReportType, _specialSecurityGroups)
                });

            // Users are added before any nested group, so within one node users always come first.
            parentGroup.Children.AddRange(securityGroupUserPSs);

            var securityGroupsChildOfParent = groupMembersOrOwners.Where(x => x.ParentID == parentGroup.DatabaseId && x.PrincipalType != PrincipalTypeEnum.User);
            foreach (var dto in securityGroupsChildOfParent)
            {
                var childSecurityGroup = new GroupAccessGroupsView
                {
                    Name = dto.DisplayName,
                    PrincipalType = useSecurityGroupPrincipalType ? PrincipalTypeEnum.CloudSecurityGroup : dto.PrincipalType,
                    DatabaseId = dto.PrincipalID,
                    PrincipalParentId = parentGroup.DatabaseId,
                    GroupType = dto.SecurityGroupType ?? SecurityGroupTypeEnum.SharePoint,
                    RoleType = roleType,
                    Actions = ActionsHelper.GetActions(isParentImaginaryGroup ? (object)parentGroup.ArtificialGroupType : parentGroup.GroupType, ReportType, _specialSecurityGroups)
                };

                // The path set is shared by the whole walk and never cleared, so it stops cycles
                // and also expands each nested group only once. For example, if A and then B both
                // contain C, C is expanded under A and added under B with no children.
                if (!currentChildrenPath.Contains(childSecurityGroup.DatabaseId))
                {
                    currentChildrenPath.Add(childSecurityGroup.DatabaseId);
                    await getGroupMembersOrOwnersAsync(childSecurityGroup, currentChildrenPath, useSecurityGroupPrincipalType, getOwners);
                }

                // The child is attached after its own recursion, so it arrives already filled (or
                // empty if skipped).
                parentGroup.Children.Add(childSecurityGroup);
            }
        }
    }
}
