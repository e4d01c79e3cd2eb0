/*
 * Builds a compact form of the permissions matrix report. The report class loads role assignments
 * for the permission scopes of the selected objects. It also loads site collection admins, group
 * owners and group members, then hands all of it to a compact builder. For each object, the
 * builder groups role assignments by principal. When every principal and permission-level pair on
 * the parent object also appears on the object, the builder gathers the shared principals under
 * one synthetic "Permissions copied from parent" node. Two private comparers decide which
 * assignments count as the same when the object is compared with its parent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Newtonsoft.Json.Linq;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.HierarchyTreeViewModels;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Utilities;
using static MivaVex.SecurityManager.Reports.Base.HierarchyReportBase;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.PermissionReports
{
    /// <summary>
    /// Registers this class under the compact permissions matrix report type, with a display name,
    /// a resource key for its description, and its tags.
    /// </summary>
    [ReportDescriptor(ReportTypeEnum.PermissionsMatrixCompact, "Permissions Matrix", "$Resources:Business,Reports.ReportDescription.PermissionsMatrix",
		        ReportTagEnum.All, ReportTagEnum.SpObject, ReportTagEnum.Security)]
    public class PermissionsMatrixCompactReport : PermissionsMatrixReport
    {
        public PermissionsMatrixCompactReport(ISiteService siteService, ITenantRepository tenantRepository, IPrincipalRepository principalRepository, ISitesRepository sitesRepository,
            ISharePointObjectsRepository sharePointObjectsRepository, IUnifiedGroupsRepository unifiedGroupsRepository, IMapper mapper,
            bool setFilters = true)
            : base(siteService, tenantRepository, principalRepository, sitesRepository, sharePointObjectsRepository, unifiedGroupsRepository,
            mapper, setFilters)
        {
        }

        /// <summary>
        /// Gathers every lookup the compact builder needs, in order, because group IDs found in
        /// role assignments and site admins decide which owners and members are loaded.
        /// </summary>
        protected override async Task<PermissionMatrixReportBuilder> getBuilder(int tenantId, List<int> siteIds,
            Dictionary<int, List<SharePointObjectNode>> sharePointObjectsMappings)
        {
            var scopeIds = getScopeIdsFromMappings(sharePointObjectsMappings);
            var roleAssignments = new List<SpObjectPermission>();
            // One all-selected filter value is reused for every criterion in the queries below
            // except the account-enabled one.
            FilterValue<int> allSelectedFilter = new() {IsAllSelected = true};
            // With no scope IDs the repository is not called and the role assignment list stays
            // empty.
            if (scopeIds.Any())
            {
                roleAssignments = (await SharePointObjectsRepository.GetRoleAssignmentsForScopeIdsAsync(tenantId, scopeIds.ToArray(), allSelectedFilter,
                        allSelectedFilter, getAccountEnabledFilterValue(), allSelectedFilter, _cancellationToken)).ToList();
            }

            // The full-control map comes from the first site only; an empty site list passes 0.
            var fullControlPermissionMap = await _siteService.GetFullControlPermissionMapForSiteId(siteIds.FirstOrDefault());

            var siteInfosById = await SitesRepository.GetBasicSiteInfosByIdAsync(tenantId, _cancellationToken, siteIds);
            var siteAdminLookup = await createSiteAdminsLookup(tenantId, new FilterValue<int>(siteIds), null);

            // Besides the map, this yields the group IDs found in the assignments, and site admin
            // security groups are added to them so that their owners and members are loaded as
            // well.
            var roleAssignmentMappings = createRoleAssignmentMap(scopeIds, roleAssignments, out var groupIds);
            groupIds = addSecurityGroupsToGroupIds(siteAdminLookup, groupIds);
            var groupMembersLookup =
                await createGroupMembersLookup(tenantId, allSelectedFilter, getAccountEnabledFilterValue(), groupIds);
            var builder = new PermissionMatrixReportCompactBuilder(
                await createGroupOwnersLookup(tenantId, allSelectedFilter, getAccountEnabledFilterValue(), groupIds), groupMembersLookup,
                roleAssignmentMappings, siteAdminLookup, sharePointObjectsMappings, siteInfosById, fullControlPermissionMap, _unifiedGroupPrincipalChecker,
                ReportType, mapper, _currentFilters.GetFilterValue<int>(BuiltinFilters.UniquePermissionSelectionFilter).FirstOrDefault() == 1, _currentFilters);
            return builder;
        }

        protected class PermissionMatrixReportCompactBuilder : PermissionMatrixReportBuilder
        {
            /// <summary>
            /// Serves as the map key and PrincipalID of the synthetic entry, and each principal ID
            /// is checked against it to tell that entry from real principals.
            /// </summary>
            private const int _expandableSameAsParentPrincipalID = -1;
            /// <summary>
            /// One shared static instance. Its Group type sends it through the group branch of the
            /// tree building.
            /// </summary>
            private static readonly SpObjectPermission _sameAsParentNode = new() {PrincipalID = _expandableSameAsParentPrincipalID, GivenDirectly = 1 ,
                PrincipalName = "Permissions copied from parent" ,
                PrincipalTypeID = (int) PrincipalTypeEnum.Group
            } ;
            private static readonly SimpleRoleAssignmentComparer _roleAssignmentComparerSimple = new ();
            private static readonly SimplePrincipalComparer _principalComparerSimple = new ();
            public PermissionMatrixReportCompactBuilder(Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> groupOwnersLookup,
                Dictionary<int, HashSet<PrincipalWithHierarchyInfo>> groupMembersLookup, Dictionary<int, List<SpObjectPermission>> roleAssignmentMappings,
                Dictionary<int, HashSet<SiteCollectionAdministratorInfo>> siteAdminLookup, Dictionary<int,
                List<SharePointObjectNode>> sharePointObjectsMappings, Dictionary<int, SiteInfoBase> siteInfosById, Dictionary<string, JToken> fullControlMap, UnifiedGroupsChecker unifiedGroupPrincipalChecker,
                ReportTypeEnum reportType, IMapper mapper, bool onlyObjectsWithUniquePermissions, IFilters currentFilters)
                                            :base(groupOwnersLookup, groupMembersLookup, roleAssignmentMappings, siteAdminLookup,
                sharePointObjectsMappings, siteInfosById, fullControlMap, unifiedGroupPrincipalChecker, reportType, mapper, onlyObjectsWithUniquePermissions, currentFilters)
            {
            }

            /// <summary>
            /// Adds one child node per principal with assignments on the object, plus the synthetic
            /// parent node when applicable. Principals shared with the parent become children of
            /// that synthetic node, not of the object.
            /// </summary>
            protected override void buildPrincipalRoleAssignmentTree(SharePointObjectNode spObject, ObjectHierarchyTreeViewModel node)
            {
                var roleAssignmentsMap = getRoleAssignmentsMap(spObject, out var notShownPrincipalIds);
                var principalsThatShouldBeShown = new List<PrincipalHierarchyTreeViewModel>();
                var principalsThatShouldBeHidden = new List<PrincipalHierarchyTreeViewModel>();
                PrincipalHierarchyTreeViewModel expandableNode = null;
                foreach (var principalId in roleAssignmentsMap.Keys)
                {
                    // Duplicate assignments for the principal are dropped. Groups from the map are
                    // never empty, so index 0 exists.
                    var roleAssignments = roleAssignmentsMap[principalId].Distinct().ToList();

                    // Only user filters apply here; non-user principals are checked again below
                    // after their membership tree is built.
                    if (isPrincipalFilteredOut(principalId, (PrincipalTypeEnum)roleAssignments[0].PrincipalTypeID, roleAssignments[0], filterOnlyUsers: true))
                    {
                        continue;
                    }

                    var permissionsMap = new Dictionary<string, JToken>();
                    // The synthetic entry gets an empty permissions map, so it marks no permission
                    // level.
                    if (principalId != _expandableSameAsParentPrincipalID)
                    {
                        foreach (var roleAssignment in roleAssignments)
                        {
                            permissionsMap[roleAssignment.Title] = JToken.FromObject(true);
                        }
                    }

                    var firstRoleAssignment = roleAssignments.FirstOrDefault();

                    var roleAssignmentIds = roleAssignments.Select(x => x.ID).ToList();
                    var principalNode = buildDirectlyAssignedPrincipalNode(spObject, node, firstRoleAssignment,
                        permissionsMap, roleAssignmentIds);

                    // Principals listed by getRoleAssignmentsMap as shared with the parent are
                    // flagged hidden.
                    principalNode.IsHidden = notShownPrincipalIds.Contains(firstRoleAssignment.PrincipalID);
                    principalNode.Actions = new List<string>();
                    if (spObject.ParentID != null)
                    {
                        principalNode.SharePointObjectParentPermissionsScope = _sharePointObjectLookup[(int) spObject.ParentID].PermissionScopeID;
                    }
                    // Only real principals get actions; the synthetic node is kept aside to
                    // receive the hidden principals once the loop ends.
                    if (principalId != _expandableSameAsParentPrincipalID)
                    {
                        principalNode.Actions = ActionsHelper.GetActions(principalNode, node, spObject.HasUniqueRoleAssignments, _reportType);
                    }
                    else
                    {
                        expandableNode = principalNode;
                    }
                    var keepGroupAndChildren = true;
                    // Non-user nodes, the synthetic one included, stay if the membership tree
                    // (depth argument 30) reports content, if the principal passes the full
                    // filter, or if the group is always visible. Users already passed the earlier
                    // check.
                    if (principalNode.PrincipalType != PrincipalTypeEnum.User)
                    {
                        keepGroupAndChildren = buildGroupMembershipTree(spObject, principalNode, 30) ||
                                               !isPrincipalFilteredOut(principalNode.DatabaseId, principalNode.PrincipalType, firstRoleAssignment, filterOnlyUsers: false) ||
                                               isAlwaysVisibleGroup(firstRoleAssignment.PrincipalUsername, firstRoleAssignment.GroupSharingLinkKindID);
                    }
                    
                    if (keepGroupAndChildren)
                    {
                        if (principalId == _expandableSameAsParentPrincipalID)
                        {
                            principalNode.HasChildren = true;
                            principalNode.ArtificialGroupType = ArtificialGroupTypeEnum.ExpandableSameAsParentGroup;
                        }
                        else
                        {
                            foreach (var roleAssignment in roleAssignments)
                            {
                                // Records the ID for each permission title; a later kept
                                // assignment with the same title overwrites it.
                                PermissionLevelMap[roleAssignment.Title] = roleAssignment.ID;
                            }
                        }
                        
                        if (principalNode.IsHidden)
                        {
                            principalsThatShouldBeHidden.Add(principalNode);
                        }
                        else
                        {
                            principalsThatShouldBeShown.Add(principalNode);
                        }
                    }
                }

                // This runs after the loop because the synthetic key may be enumerated after the
                // hidden principals it must hold. Groups come before other types, then names sort
                // alphabetically.
                if (principalsThatShouldBeHidden.Any() && expandableNode != null)
                {
                    expandableNode.Children.AddRange(principalsThatShouldBeHidden.OrderBy(principal => principal.PrincipalType == PrincipalTypeEnum.Group ? 0 : 1).ThenBy(principal => principal.Name));
                }

                // Sort order: the synthetic parent node first, then other groups, then everything
                // else, with names alphabetical inside each band.
                if (principalsThatShouldBeShown.Any())
                {
                    node.Children.AddRange(principalsThatShouldBeShown.OrderBy(principal =>
                            principal.PrincipalType switch
                            {
                                PrincipalTypeEnum.Group when principal.ArtificialGroupType is ArtificialGroupTypeEnum.ExpandableSameAsParentGroup => 0,
                                PrincipalTypeEnum.Group => 1,
                                _ => 2
                            })
                        .ThenBy(principal => principal.Name));
                }
            }

            /// <summary>
            /// Groups the object's scope assignments by principal ID. If the parent's assignments
            /// are all repeated here, it adds the synthetic entry and returns the principals to
            /// hide through the out set.
            /// </summary>
            private Dictionary<int, List<SpObjectPermission>> getRoleAssignmentsMap(SharePointObjectNode spObject, out HashSet<int> notShownPrincipalIds)
            {
                notShownPrincipalIds = new HashSet<int>();
                // A scope with no assignments yields an empty map and an empty hidden set.
                if (!_roleAssignmentMappings.ContainsKey(spObject.PermissionScopeID))
                {
                    return new Dictionary<int, List<SpObjectPermission>>();
                }

                // Uses the type's default equality, unlike the parent set built below.
                var roleAssignments = new HashSet<SpObjectPermission>(_roleAssignmentMappings[spObject.PermissionScopeID]);

                // The parent comparison happens only when there is a parent and its scope has
                // assignments.
                if (spObject.ParentID != null && _roleAssignmentMappings.ContainsKey(_sharePointObjectLookup[(int) spObject.ParentID].PermissionScopeID))
                {
                    var parentSpObject = _sharePointObjectLookup[(int) spObject.ParentID];
                    var parentRoleAssignments = new HashSet<SpObjectPermission>(_roleAssignmentMappings[parentSpObject.PermissionScopeID],
                        _roleAssignmentComparerSimple);


                    // Assignments match on principal and title. Example: parent
                    // {(5,Read),(7,Edit)} and object {(5,Read),(7,Edit),(9,Read)} pass, giving
                    // keys 5, 7, 9 and -1 with 5 and 7 hidden.
                    if (parentRoleAssignments.Any() && parentRoleAssignments.IsSubsetOf(roleAssignments))
                    {
                        var rolesMappings = roleAssignments.GroupBy(x => x.PrincipalID).ToDictionary(x => x.Key, x => x.ToList());
                        rolesMappings.Add(_expandableSameAsParentPrincipalID, new List<SpObjectPermission>() {_sameAsParentNode});
                        // Matching is by principal ID alone, so a principal that also holds extra
                        // levels beyond the parent's is still hidden under the synthetic node.
                        notShownPrincipalIds = new HashSet<int>(roleAssignments.Intersect(parentRoleAssignments, _principalComparerSimple).Select(x => x.PrincipalID));
                        return rolesMappings;
                    }
                }

                // Used when there is no parent, when the parent scope has no assignments, or when
                // the parent's set is empty or not fully repeated here.
                return roleAssignments.GroupBy(x => x.PrincipalID).ToDictionary(x => x.Key, x => x.ToList());
            }
            
            
            /// <summary>
            /// Treats assignments as equal when PrincipalID and Title match, ignoring every other
            /// field. A null on either side is never equal, and the XOR hash matches this equality.
            /// </summary>
            private class SimpleRoleAssignmentComparer : IEqualityComparer<SpObjectPermission>
            {
                public bool Equals(SpObjectPermission first, SpObjectPermission second)
                {
                    if (first == null) return false;
                    if (second == null) return false;
                    if (ReferenceEquals(first, second)) return true;

                    return Equals(first.PrincipalID, second.PrincipalID) && Equals(first.Title, second.Title);
                }

                public int GetHashCode(SpObjectPermission obj)
                {
                    return obj.PrincipalID.GetHashCode() ^ obj.Title.GetHashCode();
                }
            }

            /// <summary>
            /// Treats assignments as equal by PrincipalID alone. Intersect uses it to find which of
            /// the object's principals also appear on the parent.
            /// </summary>
            private class SimplePrincipalComparer : IEqualityComparer<SpObjectPermission>
            {
                public bool Equals(SpObjectPermission first, SpObjectPermission second)
                {
                    if (first == null) return false;
                    if (second == null) return false;
                    if (ReferenceEquals(first, second)) return true;

                    return Equals(first.PrincipalID, second.PrincipalID);
                }

                public int GetHashCode(SpObjectPermission obj)
                {
                    return obj.PrincipalID.GetHashCode();
                }
            }
        }
    }
}
