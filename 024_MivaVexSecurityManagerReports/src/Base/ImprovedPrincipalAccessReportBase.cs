/*
 * Builds a tree of SharePoint objects that shows where one user has access and how each access was
 * granted, then adds site administrator rights to the top-level site nodes.
 * buildUsersSpObjectTreeAsync groups the user's permission assignments by scope and starts from
 * root webs. buildSpObjectTree then walks the parent-to-children map and consumes each scope's
 * assignments as it goes, so every assignment lands on one node. An object without assignments is
 * kept only when something beneath it has access, and it is relabeled to say so.
 * createStructureFromPermission and the mapping helpers turn each assignment, and the groups
 * behind it, into rows, and several rows collapse onto one 'Multiple Access' parent.
 * buildUsersSpObjectTreeAsync must run before appendAdminDataToPermissionNodes, which reads the
 * _user it stores, and _groupIdByPrincipalIdMap must be filled before any detail entry is built,
 * since nothing here assigns it.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Enums.UserActions;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels;
using MivaVex.SecurityManager.Reports.AccessReports;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Reports.Base
{
    /// <summary>
    /// Keeps the state of the most recent build in protected fields. Each non-empty call to
    /// buildUsersSpObjectTreeAsync replaces the user, group lookups, special groups and sort
    /// settings that the private helpers read, so builds on one instance must not overlap.
    /// </summary>
    public abstract class ImprovedPrincipalAccessReportBase<TViewModel, TReportData> : ReportBase<TViewModel, TReportData>
    where TViewModel : TreeListData, new()
    {
        /// <summary>
        /// The repositories are only stored here, and of the injected services this class itself
        /// calls only _mapper; the rest are protected for derived classes.
        /// </summary>
        protected readonly ISitesRepository _sitesRepository;
        protected readonly IPrincipalRepository _principalRepository;
        protected readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        protected readonly IMapper _mapper;
        protected readonly IReportRepository _reportRepository;
        protected readonly IUnifiedGroupsRepository _unifiedGroupsRepository;
        /// <summary>
        /// Owner rows here, and member rows on the next line, are keyed by a group's principal ID.
        /// getGroupNodePermissionsAndPopulateData turns each matching row into one
        /// GroupHierarchyInfo, member rows before owner rows. A key with no rows gives an empty
        /// sequence, so that group adds no rows. Both fields are replaced only by a build that has
        /// at least one assignment.
        /// </summary>
        protected ILookup<int, GroupPermissionAssignments> _groupOwnersPermissionAssignments;
        protected ILookup<int, GroupPermissionAssignments> _groupMemberPermissionAssignments;
        /// <summary>
        /// Special groups keyed by principal ID. An assignment's SpecialGroupParentPrincipalID
        /// selects one, and an absent key means no special group rather than an error.
        /// </summary>
        protected Dictionary<int, GroupInfo> _specialGroupDictionary;
        /// <summary>
        /// Maps a principal ID to the group ID shown in detail entries. Nothing in this class
        /// assigns it, so it must be filled before a detail entry or admin detail is built, or the
        /// ContainsKey calls throw.
        /// </summary>
        protected Dictionary<int, int> _groupIdByPrincipalIdMap;
        /// <summary>
        /// Set at the start of every build, even one that returns early.
        /// mapGroupHierarchyInfoToUserOVM and appendAdminData read it, so the admin pass reports
        /// for the last user built.
        /// </summary>
        protected UserAccessPrincipalViewModel _user;
        /// <summary>
        /// SPIDs of permission levels in display order; an assignment's position in this list
        /// becomes its sort offset.
        /// </summary>
        protected List<int> _orderedPermissionLvlSPIDs;
        /// <summary>
        /// Equals the count of _orderedPermissionLvlSPIDs. Each level below the root adds it to the
        /// parent's sort value, and getSortOrderFromSPID adds it once more for a row with no
        /// assignment. An SPID index is at most Count-1, so such a row sorts after every assigned
        /// row of the same level.
        /// </summary>
        protected int _sortOrderAddition;

        /// <summary>
        /// Serves both as the label of an assignment-free node and as the marker later tested with
        /// Equals to decide which nodes to drop or relabel, so the text must match everywhere it is
        /// used.
        /// </summary>
        const string NO_PERMISSIONS = "No Permissions";
        /// <summary>
        /// Label for access assigned to the user's own principal. It is used as GivenThrough text
        /// and as the Details of a direct GroupHierarchyInfo.
        /// </summary>
        const string GIVEN_DIRECTLY = "Given Directly";

        public ImprovedPrincipalAccessReportBase(ITenantRepository tenantRepository, ISitesRepository sitesRepository, IPrincipalRepository principalRepository, ISharePointObjectsRepository sharePointObjectsRepository, IReportRepository reportRepository, IUnifiedGroupsRepository unifiedGroupsRepository, IMapper mapper) : base(tenantRepository)
        {
            _sitesRepository = sitesRepository;
            _principalRepository = principalRepository;
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _mapper = mapper;
            _reportRepository = reportRepository;
            _unifiedGroupsRepository = unifiedGroupsRepository;

            // Every report built on this base is rendered as a tree.
            ReportSettings.ControlType = ReportControlTypeEnum.Tree;
        }

        /// <summary>
        /// Returns an unnamed root whose Children are the site-level nodes, ordered by Name.
        /// sharePointObjectsMappings maps a parent node's DatabaseId to its child objects, and key
        /// -1 holds the top-level entries. A root web appears only if its SiteID is in
        /// scIdsWithPermissions and in siteInfosById. A null or empty assignment list, or any
        /// exception during the build, yields an empty root.
        /// </summary>
        protected UserAccessSharePointObjectViewModel buildUsersSpObjectTreeAsync(UserAccessPrincipalViewModel user, List<UserPermissionAssignment> userPermissionAssignments, HashSet<int> scIdsWithPermissions,
                          Dictionary<int, List<SharePointObjectNode>> sharePointObjectsMappings,
                          Dictionary<int, SiteInfoBase> siteInfosById,
                          ILookup<int, GroupPermissionAssignments> groupOwnerPermissionAssignments,
                          ILookup<int, GroupPermissionAssignments> groupMemberPermissionAssignments,
                          List<int> orderedPermissionLvlSPIDs, Dictionary<int, GroupInfo> specialGroupDictionary)
        {
            // Assigned before the empty check, so _user is current even for a user with no
            // assignments; the fields below are set only when there is work to do.
            _user = user;
            if (userPermissionAssignments == null || !userPermissionAssignments.Any())
            {
                return new UserAccessSharePointObjectViewModel();
            }
            _groupOwnersPermissionAssignments = groupOwnerPermissionAssignments;
            _groupMemberPermissionAssignments = groupMemberPermissionAssignments;
            _orderedPermissionLvlSPIDs = orderedPermissionLvlSPIDs;
            _sortOrderAddition = _orderedPermissionLvlSPIDs.Count();
            _specialGroupDictionary = specialGroupDictionary;
            // Buckets the assignments by ScopeID and keeps input order within a scope: assignments
            // a and b on scope 10 and c on scope 12 give {10: [a, b], 12: [c]}. Each bucket is
            // removed when its object is visited, so a scope's assignments attach to one node
            // only.
            var permissionMappings = new Dictionary<int, List<UserPermissionAssignment>>();
            foreach (var userPermissionAssignment in userPermissionAssignments)
            {
                if (!permissionMappings.ContainsKey(userPermissionAssignment.ScopeID))
                {
                    permissionMappings[userPermissionAssignment.ScopeID] = new List<UserPermissionAssignment>();
                }
                permissionMappings[userPermissionAssignment.ScopeID].Add(userPermissionAssignment);
            }
            try
            {
                var rootNodes = new List<TreeListData>();
                // Only root webs of sites in scIdsWithPermissions become candidates, and a missing
                // -1 key gives no roots at all.
                var rootNodesList = sharePointObjectsMappings.ContainsKey(-1) ? sharePointObjectsMappings[-1].Where(rootWeb => rootWeb.IsRootWeb && scIdsWithPermissions.Contains(rootWeb.SiteID)).ToList() : new List<SharePointObjectNode>();
                foreach (var rootWeb in rootNodesList)
                {
                    // Once every bucket has been consumed, later root webs are skipped outright,
                    // not even shown as no-permission nodes. A root web whose site has no entry in
                    // siteInfosById is skipped too.
                    if (siteInfosById.TryGetValue(rootWeb.SiteID, out SiteInfoBase siteInfo) && permissionMappings.Any())
                    {
                        //Root permission nodes are mapped this way because there is no sp object for root node that shows permissions
                        var permissionAssignments = getAndRemoveUserPermissions(rootWeb.PermissionScopeID, permissionMappings);
                        // The root web's own scope has no assignment for the user, so the root is
                        // shown only if something below it has access.
                        if (!permissionAssignments.Any())
                        {
                            // With three ordered SPIDs this gives 3 + 3 = 6, above the 0 to 2 that
                            // roots with an assignment get.
                            var permissionAssignmentSortOrder = getSortOrderFromSPID(_sortOrderAddition, null);
                            var rootNodeWithSite = mapSPONodeToUserOVM(rootWeb,
                                                                       user, permissionAssignmentSortOrder,
                                                                       new[] { siteAdditionalMapping(siteInfo.SiteType),
                                                                       noPermissionAdditionalMapping() });
                            // buildSpObjectTree adds only descendants that lead to access.
                            // checkChildrenPermissionRoles then relabels this root if any child is
                            // not 'No Permissions'.
                            buildSpObjectTree(rootNodeWithSite, sharePointObjectsMappings, permissionMappings);
                            checkChildrenPermissionRoles(rootNodeWithSite);

                            // A root still labeled 'No Permissions' has nothing beneath it to
                            // show, so it is dropped.
                            if (!rootNodeWithSite.PermissionRoles.Equals(NO_PERMISSIONS))
                                rootNodes.Add(rootNodeWithSite);
                            continue;
                        }
                        //multi permission
                        UserAccessSharePointObjectViewModel assignedPermissionRootNode = null;
                        // Collects every group row placed under the root across all its
                        // assignments. populatePrimaryNodePermissionProperties counts these rows
                        // when deciding on 'Multiple Access'.
                        var groupCollectionForAllAssignments = new List<GroupHierarchyInfo>();
                        foreach (var singlePermissionAssignment in permissionAssignments)
                        {
                            var groups = new List<GroupHierarchyInfo>();
                            // Base 0 plus the SPID's index, so root rows rank by permission level
                            // alone.
                            var permissionAssignmentSortOrder = getSortOrderFromSPID(0, singlePermissionAssignment);

                            if (singlePermissionAssignment != null)
                            {
                                // At the root, groups are expanded for the Group and Unknown
                                // principal types. An assignment that names the user yields one
                                // 'Given Directly' entry instead of group rows.
                                if (singlePermissionAssignment.PrincipalTypeID == (int)PrincipalTypeEnum.Group || singlePermissionAssignment.PrincipalTypeID == (int)PrincipalTypeEnum.Unknown)
                                {
                                    groups.AddRange(getGroupNodePermissionsAndPopulateData(user.DatabaseId, singlePermissionAssignment, rootWeb.SiteID, permissionAssignmentSortOrder, permissionAssignments));
                                }
                            }

                            // The site mapping runs before the action-props mapping. It marks the
                            // node as a site collection with its site type, and then the
                            // assignment's group ID, name, SPIDs and link kind are copied on.
                            var child = mapSPONodeToUserOVM(rootWeb, user, permissionAssignmentSortOrder, new[] { siteAdditionalMapping(siteInfo.SiteType), actionPropsMapping(singlePermissionAssignment, permissionAssignments) });
                            // PrincipalType is taken from the stored user, overriding whatever the
                            // mapper produced.
                            child.PrincipalType = _user.PrincipalType;
                            populateNodePermissionProperties(user.DatabaseId, singlePermissionAssignment, child, permissionAssignments);

                            // This call consumes the descendant assignments. With several root
                            // assignments, the descendants therefore attach under the first one,
                            // and the calls for later assignments find those scopes already
                            // removed.
                            buildSpObjectTree(child, sharePointObjectsMappings, permissionMappings);
                            // Passes sort order 0, the lowest an assigned row can get, for the
                            // extra user row that a multi-assignment root receives.
                            createStructureFromPermission(ref assignedPermissionRootNode, rootNodes, child, singlePermissionAssignment, permissionAssignments, groups, user, rootWeb, groupCollectionForAllAssignments, 0);
                            // populateNodePermissionProperties set PermissionRoles from the
                            // assignment's role title, so this relabeling applies only when that
                            // title reads 'No Permissions'.
                            if (child.PermissionRoles.Equals(NO_PERMISSIONS))
                                checkChildrenPermissionRoles(child);
                        }

                        // With a single assignment, the root keeps that assignment's details. With
                        // several, the primary node set by the first createStructureFromPermission
                        // call becomes 'Multiple Access' and its rows are ordered by SortOrder.
                        if (permissionAssignments.Count > 1)
                        {
                            populatePrimaryNodePermissionProperties(permissionAssignments, assignedPermissionRootNode, groupCollectionForAllAssignments);
                            assignedPermissionRootNode.Children = assignedPermissionRootNode.Children.OrderBy(x => ((UserAccessSharePointObjectViewModel)x).SortOrder).ToList();
                        }
                    }
                }

                var groupedRootWebs = rootNodes.OrderBy(x => x.Name);
                // The sites are wrapped in an empty root view model, so callers always receive one
                // node whose Children are the sites.
                var root = new UserAccessSharePointObjectViewModel();
                root.Children.AddRange(groupedRootWebs);
                return root;
            }
            catch (Exception e)
            {
                // Any failure is logged and the whole tree is discarded in favor of an empty root,
                // never returned partly built.
                LogManager.WriteException(e);
                return new UserAccessSharePointObjectViewModel();
            }
        }

        /// <summary>
        /// Adds to current.Children the descendants that lead to access for the user, and returns
        /// true if it added any. Assignment-free objects are kept only when their own subtree adds
        /// something. Objects with assignments are kept when the mapped node is unique or when
        /// their subtree adds something. Children of lists are never explored.
        /// </summary>
        private bool buildSpObjectTree(UserAccessSharePointObjectViewModel current,
                                       Dictionary<int, List<SharePointObjectNode>> sharePointObjectsMappings,
                                       Dictionary<int, List<UserPermissionAssignment>> permissionMappings)
        {
            // Stops the walk as soon as every assignment has been placed, which also reports no
            // access for the rest of this subtree.
            if (!permissionMappings.Any())
                return false;
            // Sorting on booleans puts false first. The order is therefore objects that are
            // neither webs nor lists, then lists, then webs, with each group sorted by Name.
            var next = !sharePointObjectsMappings.ContainsKey(current.DatabaseId) ? new List<SharePointObjectNode>() : sharePointObjectsMappings[current.DatabaseId].OrderBy(x => (x.SharePointObjectTypeID == SharePointObjectTypeEnum.Web)).ThenBy(x => x.SharePointObjectTypeID == SharePointObjectTypeEnum.List).ThenBy(x => x.Name).ToList();
            bool hasPermission = false;
            foreach (var child in next)
            {
                var permissionAssignments = getAndRemoveUserPermissions(child.PermissionScopeID, permissionMappings);

                if (!permissionAssignments.Any())
                {
                    // Example with three ordered SPIDs and a parent at 1: 1 + 3 + 3 = 7, higher
                    // than the 4 to 6 that assigned siblings get.
                    var permissionAssignmentSortOrder = getSortOrderFromSPID(current.SortOrder + _sortOrderAddition, null);
                    var noPermissionChild = mapSPONodeToUserOVM(child, current.Principal, permissionAssignmentSortOrder, new[] { noPermissionAdditionalMapping() });
                    // The && short-circuits, so a list without assignments is not descended into
                    // and is never added.
                    bool didAdd = noPermissionChild.SharePointObjectType != SharePointObjectTypeEnum.List && buildSpObjectTree(noPermissionChild, sharePointObjectsMappings, permissionMappings);
                    // Runs after the recursion, so relabeling climbs bottom-up. A child marked
                    // 'Permissions on child object' no longer equals 'No Permissions', so its
                    // parent is relabeled as well.
                    checkChildrenPermissionRoles(noPermissionChild);
                    if (didAdd)
                    {
                        hasPermission = true;
                        current.Children.Add(noPermissionChild);
                    }
                    continue;
                }

                //multi permission
                UserAccessSharePointObjectViewModel primaryParent = null;
                // Group rows for all assignments on this object, counted later to decide whether
                // the primary node becomes 'Multiple Access'.
                var groupCollectionForAllAssignments = new List<GroupHierarchyInfo>();

                foreach (var singlePermissionAssignment in permissionAssignments)
                {
                    var permissionAssignmentGroups = new List<GroupHierarchyInfo>();
                    // Parent value plus the level offset plus the SPID's index. With a parent at
                    // 1, three ordered SPIDs and an SPID at index 2, this gives 1 + 3 + 2 = 6.
                    var permissionAssignmentSortOrder = getSortOrderFromSPID(current.SortOrder + _sortOrderAddition, singlePermissionAssignment);

                    if (singlePermissionAssignment != null)
                    {
                        // Below the root, Team principals are expanded through their group rows,
                        // alongside Group and Unknown.
                        if (singlePermissionAssignment.PrincipalTypeID == (int)PrincipalTypeEnum.Group || singlePermissionAssignment.PrincipalTypeID == (int)PrincipalTypeEnum.Team || singlePermissionAssignment.PrincipalTypeID == (int)PrincipalTypeEnum.Unknown)
                        {
                            permissionAssignmentGroups.AddRange(getGroupNodePermissionsAndPopulateData(current.Principal.DatabaseId, singlePermissionAssignment, child.ID, permissionAssignmentSortOrder, permissionAssignments));
                        }
                    }

                    var assignedPermissionChild = mapSPONodeToUserOVM(child, current.Principal, permissionAssignmentSortOrder, new[] { actionPropsMapping(singlePermissionAssignment, permissionAssignments) });

                    // The parent's PrincipalId is the user that a direct assignment must match.
                    populateNodePermissionProperties(current.PrincipalId, singlePermissionAssignment, assignedPermissionChild, permissionAssignments);
                    // The recursion happens before the keep decision, because whether this node is
                    // kept depends on what its subtree adds.
                    bool didAdd = assignedPermissionChild.SharePointObjectType != SharePointObjectTypeEnum.List && buildSpObjectTree(assignedPermissionChild, sharePointObjectsMappings, permissionMappings);

                    // A node that is not unique and has no access beneath it is dropped, and its
                    // group rows are never placed or counted.
                    if (assignedPermissionChild.IsUnique || didAdd)
                    {
                        hasPermission = true;
                        // current.Children receives the first kept node of this object; later kept
                        // assignments become rows under that node.
                        createStructureFromPermission(ref primaryParent, current.Children, assignedPermissionChild, singlePermissionAssignment, permissionAssignments, permissionAssignmentGroups, current.Principal, child, groupCollectionForAllAssignments, permissionAssignmentSortOrder);
                    }
                }
                // primaryParent stays null when no assignment on this object was kept, and in that
                // case nothing is relabeled.
                if (primaryParent != null)
                {
                    populatePrimaryNodePermissionProperties(permissionAssignments, primaryParent, groupCollectionForAllAssignments);
                    primaryParent.Children = primaryParent.Children.OrderBy(x => ((UserAccessSharePointObjectViewModel)x).SortOrder).ToList();
                }
            }
            return hasPermission;
        }

        /// <summary>
        /// Post-processes a tree from buildUsersSpObjectTreeAsync. It keeps the site nodes that
        /// show some access and marks those where the user is a site administrator. It also adds a
        /// node for each selected site where the user is an administrator but has no node yet.
        /// Children is replaced by the result, ordered by Name.
        /// </summary>
        protected UserAccessSharePointObjectViewModel appendAdminDataToPermissionNodes(UserAccessPrincipalViewModel user, List<int> selectedSiteIDs, UserAccessSharePointObjectViewModel rootNodeWithSites, CheckUsersAreAdministratorsResult siteAdminMap, Dictionary<int, SiteInfoBase> siteInfoBase)
        {
            var finalRootList = new List<UserAccessSharePointObjectViewModel>();
            var finishedSites = new HashSet<int>();
            int principalId = user.DatabaseId;

            foreach (var child in rootNodeWithSites.Children)
            {
                if (child is UserAccessSharePointObjectViewModel node)
                {
                    // A node without a site collection ID is tracked under -1.
                    int siteId = node.SiteCollectionId ?? -1;
                    // Recorded before the label check, so a dropped 'No Permissions' site is also
                    // kept out of the second loop and gets no admin-only node.
                    finishedSites.Add(siteId);
                    if (!node.PermissionRoles.Equals(NO_PERMISSIONS))
                    {
                        if (siteAdminMap.IsUserAdmin(siteId, principalId))
                        {
                            // A 'Multiple Access' node keeps its summary. The admin right becomes
                            // one more user row, inserted first with sort order -1.
                            if (node.IsMultipleAccess)
                            {
                                var newChild = mapToUserOVM(node, user);
                                appendAdminData(node, newChild, siteAdminMap);
                                node.Children.Insert(0, newChild);
                            }
                            else
                            {
                                // A single-access node has its own row overwritten with the admin
                                // details, which replaces its earlier GivenThrough, Details and
                                // PermissionRoles.
                                appendAdminData(node, node, siteAdminMap);
                            }
                        }
                        finalRootList.Add(node);
                    }
                }

            }

            // Handles selected sites that have no node at all. A node is created only if the user
            // is an administrator there and site info exists for that ID.
            foreach (var sc in selectedSiteIDs.Where(sc => !finishedSites.Contains(sc)))
            {
                if (siteAdminMap.IsUserAdmin(sc, principalId))
                {
                    if (siteInfoBase.ContainsKey(sc))
                    {
                        // The site info is mapped to a root-web node held by the user.
                        // appendAdminData then receives that node as both the site and the target.
                        var adminNode = _mapper.Map<SiteInfoBase, UserAccessSharePointObjectViewModel>(siteInfoBase[sc], opt =>
                        {
                            opt.AfterMap((src, dest) =>
                            {
                                dest.Principal = user;
                                dest.PrincipalId = user.DatabaseId;
                                dest.PrincipalType = PrincipalTypeEnum.User;
                                dest.Username = user.Username;
                                dest.IsRootWeb = true;
                            });
                        });
                        appendAdminData(adminNode, adminNode, siteAdminMap);
                        finalRootList.Add(adminNode);
                    }
                }
            }

            // Only the kept and newly added site nodes remain, sorted by Name.
            rootNodeWithSites.Children = new List<TreeListData>(finalRootList.OrderBy(s => s.Name));
            return rootNodeWithSites;
        }

        //primary parent is to show group and all nested groups in 1 row
        private void createStructureFromPermission(ref UserAccessSharePointObjectViewModel primaryParent,
                                                   List<TreeListData> childrenList,
                                                   UserAccessSharePointObjectViewModel permissionToAdd,
                                                   UserPermissionAssignment singlePermissionAssignment,
                                                   List<UserPermissionAssignment> permissionAssignments,
                                                   List<GroupHierarchyInfo> groups,
                                                   UserAccessPrincipalViewModel principal,
                                                   SharePointObjectNode objectForMapping,
                                                   List<GroupHierarchyInfo> groupCollectionForAllAssignments,
                                                   int sortOrder)
        {
            // Places one assignment's node and its group rows under the object's primary node. The
            // first call adds permissionToAdd to childrenList and makes it primary through the ref
            // parameter. Later calls for the same object hang rows under that primary node
            // instead. sortOrder is used only for the extra user row created on the first call.
            bool hasGroups = groups.Count > 0;
            bool hasMultipleGroups = groups.Count > 1;
            bool hasMultiplePermissions = permissionAssignments.Count > 1;
            bool isUserSpecificPermission = singlePermissionAssignment != null;
            if (primaryParent == null)
            {
                childrenList.Add(permissionToAdd);
                primaryParent = permissionToAdd;

                // When the first of several assignments has no group rows, the primary node will
                // become a summary. The user's own permission for that assignment is therefore
                // kept as a child row named after the principal.
                if (isUserSpecificPermission && hasMultiplePermissions && !hasGroups)
                {
                    var child = mapSPONodeToUserOVM(objectForMapping, principal, sortOrder, new[] { principalAdditionalMapping(principal) });
                    populateNodePermissionProperties(principal.DatabaseId, singlePermissionAssignment, child, permissionAssignments);

                    primaryParent.Children.Add(child);
                }
            }
            else if (!hasGroups)
            {
                // A later assignment without group rows is relabeled as a row for the principal
                // itself and nested under the primary node.
                permissionToAdd.Name = principal.Name;
                permissionToAdd.EntityType = principal.EntityType;
                permissionToAdd.PrincipalType = principal.PrincipalType;
                permissionToAdd.DatabaseId = principal.DatabaseId;
                permissionToAdd.IsRootWeb = objectForMapping.IsRootWeb;

                primaryParent.Children.Add(permissionToAdd);
            }

            if (hasGroups)
            {
                // With several assignments or several group rows, each group row becomes a user
                // row under the primary node and is counted in groupCollectionForAllAssignments. A
                // later assignment's own node is not added, only its group rows.
                if (isUserSpecificPermission && (hasMultiplePermissions || hasMultipleGroups)) //something is multiple
                {
                    foreach (var group in groups)
                    {
                        groupCollectionForAllAssignments.Add(group);
                        primaryParent.Children.Add(mapGroupHierarchyInfoToUserOVM(group, objectForMapping));
                    }
                }
                else
                {
                    //user and single group
                    var firstGroup = groups.FirstOrDefault();
                    // With one assignment reached through one group, the primary node is that
                    // assignment's own node. It takes the group's access type, details, sort order
                    // and action fields directly, so no separate row is added.
                    groupCollectionForAllAssignments.Add(firstGroup);
                    primaryParent.PermissionRoles = firstGroup.AccessType;
                    primaryParent.GivenThrough = firstGroup.GivenThrough;
                    primaryParent.Details = firstGroup.DetailsComplex;
                    primaryParent.SortOrder = firstGroup.SortOrder;
                    primaryParent.SharePointObjectId = objectForMapping.ID;
                    primaryParent.GroupId = firstGroup.GroupId;
                    primaryParent.PermissionRoleIDs = firstGroup.PermissionRoleIDs;
                    primaryParent.LinkType = firstGroup.LinkType;
                    primaryParent.RoleType = firstGroup.RoleType;
                    primaryParent.GivenThroughType = firstGroup.GivenThroughType;
                }
            }
        }

        /// <summary>
        /// Fills a node from one assignment: role title, GivenThrough text and type, link kind,
        /// detail entries and action fields. The assignment must not be null, since its fields are
        /// read without a check.
        /// </summary>
        private void populateNodePermissionProperties(int principalId, UserPermissionAssignment singlePermissionAssignment, UserAccessSharePointObjectViewModel child, List<UserPermissionAssignment> permissionAssignments)
        {
            // The grant is direct when the assignment's principal is the user, or when the negated
            // link kind equals the user's ID: a kind of -42 matches user 42. A null kind negates
            // to null and then becomes 0.
            bool isGivenDirectly = singlePermissionAssignment.PrincipalID == principalId || (-singlePermissionAssignment.GroupSharingLinkKindID ?? 0) == principalId;
            var specialGroup = singlePermissionAssignment.SpecialGroupParentPrincipalID.HasValue && _specialGroupDictionary.ContainsKey(singlePermissionAssignment.SpecialGroupParentPrincipalID.Value) ? _specialGroupDictionary[singlePermissionAssignment.SpecialGroupParentPrincipalID.Value] : null;

            // A direct grant gets an empty details list. Otherwise the details name the assigning
            // principal and, if it differs, its special group.
            child.Details = isGivenDirectly ? new List<DetailsComplex>() : getSpecialGroupDetails(specialGroup, singlePermissionAssignment);
            child.PermissionRoles = singlePermissionAssignment.RoleTitle;
            child.GivenThrough = getNodeGivenThroughData((PrincipalTypeEnum)singlePermissionAssignment.PrincipalTypeID, isGivenDirectly, specialGroup, singlePermissionAssignment.GroupSharingLinkKindID);
            child.GivenThroughType = getGivenThroughType((PrincipalTypeEnum)singlePermissionAssignment.PrincipalTypeID, isGivenDirectly, specialGroup, singlePermissionAssignment.GroupSharingLinkKindID);
            child.LinkType = singlePermissionAssignment.GroupSharingLinkKindID;

            addActionProps(child, singlePermissionAssignment, permissionAssignments);
        }

        /// <summary>
        /// Turns the primary node into a 'Multiple Access' summary when several assignments or
        /// group rows fall under it. Otherwise the node keeps the single assignment's values.
        /// </summary>
        private void populatePrimaryNodePermissionProperties(List<UserPermissionAssignment> permissionAssignments, UserAccessSharePointObjectViewModel child, List<GroupHierarchyInfo> groups)
        {
            if (permissionAssignments.Count > 1 || groups.Count > 1)
            {
                child.GivenThrough = "";
                child.Details = null;
                child.PermissionRoles = "Multiple Access";
                child.IsMultipleAccess = true;
                child.GivenThroughType = UserAccessGivenThroughEnum.None;
            }
        }

        /// <summary>
        /// Returns the rows that explain how one assignment reaches the user. An assignment that
        /// names the user gives one 'Given Directly' entry; otherwise there is one entry per member
        /// or owner row of the assigned group.
        /// </summary>
        private List<GroupHierarchyInfo> getGroupNodePermissionsAndPopulateData(int principalId, UserPermissionAssignment singlePermissionAssignment, int itemId, int sortOrder, List<UserPermissionAssignment> permissionAssignments)
        {
            var result = new List<GroupHierarchyInfo>();

            if (singlePermissionAssignment.PrincipalID == principalId || (-singlePermissionAssignment.GroupSharingLinkKindID ?? 0) == principalId)
            {

                var groupInfo = new GroupHierarchyInfo()
                {
                    SortOrder = sortOrder,
                    AccessType = singlePermissionAssignment.RoleTitle,
                    IsDirectlyGiven = true,
                    Details = GIVEN_DIRECTLY
                };

                addActionProps(groupInfo, singlePermissionAssignment, permissionAssignments);

                result.Add(groupInfo);

                return result;
            }

            // Looked up once per assignment and shared by every group row below.
            var specialGroup = singlePermissionAssignment.SpecialGroupParentPrincipalID.HasValue && _specialGroupDictionary.ContainsKey(singlePermissionAssignment.SpecialGroupParentPrincipalID.Value) ? _specialGroupDictionary[singlePermissionAssignment.SpecialGroupParentPrincipalID.Value] : null;

            // Member rows come before owner rows. A group missing from both lookups contributes no
            // entries, so the result can be empty and the caller then treats the assignment as
            // having no groups.
            foreach (var singleGroupRow in _groupMemberPermissionAssignments[singlePermissionAssignment.PrincipalID].ToList().Concat(_groupOwnersPermissionAssignments[singlePermissionAssignment.PrincipalID].ToList()))
            {
                var principalType = (PrincipalTypeEnum)singleGroupRow.ParentPrincipalTypeID;

                var groupInfo = new GroupHierarchyInfo()
                {
                    AccessType = singlePermissionAssignment.RoleTitle,
                    DetailsComplex = getGroupDetails(specialGroup, singlePermissionAssignment, singleGroupRow),
                    SortOrder = sortOrder,
                    PrincipalType = principalType,
                    GivenThrough = getNodeGivenThroughData(principalType, false, specialGroup, singlePermissionAssignment.GroupSharingLinkKindID),
                    GivenThroughType = getGivenThroughType(principalType, false, specialGroup, singlePermissionAssignment.GroupSharingLinkKindID),
                    RoleType = singleGroupRow.RoleType
                };

                addActionProps(groupInfo, singlePermissionAssignment, permissionAssignments);
                // addActionProps set GroupId to the assignment's principal. For Team, Group and
                // EveryoneExceptExternalUsers parents, it is overwritten here with the row's
                // ParentID, so this step must follow that call.
                if (principalType == PrincipalTypeEnum.Team || principalType == PrincipalTypeEnum.Group || principalType == PrincipalTypeEnum.EveryoneExceptExternalUsers)
                {
                    groupInfo.GroupId = singleGroupRow.ParentID;
                }

                result.Add(groupInfo);
            }

            return result;
        }

        /// <summary>
        /// Copies one assignment's action fields onto a group row. PermissionRoleIDs lists the
        /// SPIDs of every assignment on the object, not only this one.
        /// </summary>
        private void addActionProps(GroupHierarchyInfo groupInfo, UserPermissionAssignment singlePermissionAssignment, List<UserPermissionAssignment> permissionAssignments)
        {
            groupInfo.GroupId = singlePermissionAssignment.PrincipalID;
            groupInfo.PermissionRoleIDs = permissionAssignments.Select(p => p.SPID).ToList();
            groupInfo.PermissionPrincipalType = (PrincipalTypeEnum)singlePermissionAssignment.PrincipalTypeID;
            groupInfo.GroupName = singlePermissionAssignment.DisplayName;
            groupInfo.LinkType = singlePermissionAssignment.GroupSharingLinkKindID;
        }

        /// <summary>
        /// Sets the same fields on a view-model node and additionally marks Team assignments with
        /// the member role.
        /// </summary>
        private void addActionProps(UserAccessSharePointObjectViewModel node, UserPermissionAssignment singlePermissionAssignment, List<UserPermissionAssignment> permissionAssignments)
        {
            node.GroupId = singlePermissionAssignment.PrincipalID;
            node.PermissionRoleIDs = permissionAssignments.Select(p => p.SPID).ToList();
            node.PermissionPrincipalType = (PrincipalTypeEnum)singlePermissionAssignment.PrincipalTypeID;
            node.GroupName = singlePermissionAssignment.DisplayName;
            node.LinkType = singlePermissionAssignment.GroupSharingLinkKindID;

            if (singlePermissionAssignment.PrincipalTypeID == (int)PrincipalTypeEnum.Team)
            {
                node.RoleType = UnifiedGroupMemberTypeEnum.Member;
            }
        }

        /// <summary>
        /// Chooses the GivenThrough text by precedence. A sharing link kind wins over a direct
        /// grant, then comes a special group or the Group type, then the remaining principal types,
        /// and an empty string otherwise. For example, a link assignment made to the user's own
        /// principal still shows the link text.
        /// </summary>
        private string getNodeGivenThroughData(PrincipalTypeEnum principalTypeID, bool isGivenDirectly, GroupInfo specialGroup, int? sharingLinkKindId)
        {
            if (sharingLinkKindId != null)
                return ((SharingLinkKindEnum)sharingLinkKindId.Value).GetSharingLinkTypeString();
            else if (isGivenDirectly)
                return GIVEN_DIRECTLY;
            else if (specialGroup != null || principalTypeID == PrincipalTypeEnum.Group)
                return PrincipalTypeEnum.Group.GetDescription();
            else if (principalTypeID == PrincipalTypeEnum.Unknown)
                return PrincipalTypeEnum.Unknown.GetDescription();
            else if (principalTypeID == PrincipalTypeEnum.Team)
                return PrincipalTypeEnum.Team.GetDescription();
            else if (principalTypeID == PrincipalTypeEnum.EveryoneExceptExternalUsers)
                return PrincipalTypeEnum.EveryoneExceptExternalUsers.GetDescription();
            else if (principalTypeID == PrincipalTypeEnum.AzureAdRole)
                return PrincipalTypeEnum.AzureAdRole.GetDescription();
            else
                return "";
        }

        private UserAccessGivenThroughEnum getGivenThroughType(PrincipalTypeEnum principalTypeID, bool isGivenDirectly, GroupInfo specialGroup, int? sharingLinkKindId)
        {
            // Only the link kinds listed here map to a link type. Any other kind falls through to
            // the principal checks below, whereas getNodeGivenThroughData returns link text for
            // every kind.
            if (sharingLinkKindId != null)
            {
                var sharingLinkType = (SharingLinkKindEnum)sharingLinkKindId.Value;
                if (sharingLinkType == SharingLinkKindEnum.AnonymousView)
                    return UserAccessGivenThroughEnum.AnonymousLink;
                else if (sharingLinkType == SharingLinkKindEnum.OrganizationView ||
                         sharingLinkType == SharingLinkKindEnum.OrganizationEdit ||
                         sharingLinkType == SharingLinkKindEnum.OrganizationReview ||
                         sharingLinkType == SharingLinkKindEnum.FlexibleEdit ||
                         sharingLinkType == SharingLinkKindEnum.PeopleInContextView ||
                         sharingLinkType == SharingLinkKindEnum.PeopleInContextEdit)
                    return UserAccessGivenThroughEnum.SharingLink;
            }

            // Unknown principals map to Team, and Team or EveryoneExceptExternalUsers map to
            // AzureAD. AzureAdRole has no case here and gets None.
            if (isGivenDirectly)
                return UserAccessGivenThroughEnum.Direct;
            else if (specialGroup != null || principalTypeID == PrincipalTypeEnum.Group)
                return UserAccessGivenThroughEnum.SPGroup;
            else if (principalTypeID == PrincipalTypeEnum.Unknown)
                return UserAccessGivenThroughEnum.Team;
            else if (principalTypeID == PrincipalTypeEnum.Team || principalTypeID == PrincipalTypeEnum.EveryoneExceptExternalUsers)
                return UserAccessGivenThroughEnum.AzureAD;
            else
                return UserAccessGivenThroughEnum.None;
        }

        /// <summary>
        /// Writes site-administrator details onto nodeToAppend and reads the action fields from
        /// siteNode. Both are the same node when the site row itself is overwritten.
        /// PermissionRoles always becomes 'Full Control'.
        /// </summary>
        private void appendAdminData(UserAccessSharePointObjectViewModel siteNode, UserAccessSharePointObjectViewModel nodeToAppend, CheckUsersAreAdministratorsResult adminsMap)
        {
            // OneDrive sites are labeled as a plain administrator without any lookup, and their
            // Details and GroupId are left as they were.
            if (siteNode.SiteType == SiteTypeEnum.OneDrive)
            {
                nodeToAppend.GivenThrough = "Administrator";
                nodeToAppend.GivenThroughType = UserAccessGivenThroughEnum.SiteCollectionAdministrator;
            }
            else
            {
                // Uses _user rather than the node's principal, so it relies on the last build
                // having been for this user.
                AdministratorDetails adminDetails = adminsMap.GetAdministratorDetailsOnSite(siteNode.SiteCollectionId ?? -1, _user.DatabaseId);
                bool isAdministratorSelf = adminDetails.PrincipalType == PrincipalTypeEnum.User;
                switch (adminDetails.PrincipalType)
                {
                    case PrincipalTypeEnum.User:
                        nodeToAppend.GivenThrough = "Administrator";
                        nodeToAppend.GivenThroughType = UserAccessGivenThroughEnum.SiteCollectionAdministrator;
                        break;
                    case PrincipalTypeEnum.Group:
                        nodeToAppend.GivenThrough = PrincipalTypeEnum.Group.GetDescription();
                        nodeToAppend.GivenThroughType = UserAccessGivenThroughEnum.SPGroup;
                        break;
                    case PrincipalTypeEnum.AzureAdRole:
                        nodeToAppend.GivenThrough = PrincipalTypeEnum.AzureAdRole.GetDescription();
                        nodeToAppend.GivenThroughType = UserAccessGivenThroughEnum.None;
                        break;
                    // Any other principal type is reported as group ownership.
                    default:
                        nodeToAppend.GivenThrough = "Group Owner";
                        nodeToAppend.GivenThroughType = UserAccessGivenThroughEnum.GroupOwner;
                        break;
                }

                // ParentPrincipalId is stored as GroupId in every case. The mapped group ID, or
                // null when the map has no entry, goes only into the detail entry.
                int? parentId = !_groupIdByPrincipalIdMap.ContainsKey(adminDetails.ParentPrincipalId) ? (int?)null : _groupIdByPrincipalIdMap[adminDetails.ParentPrincipalId];
                // Details stay empty when the user is an administrator in their own right;
                // otherwise one entry names the principal that grants the right.
                nodeToAppend.Details = isAdministratorSelf ? new List<DetailsComplex>() : getAdminDetails(adminDetails.Name, adminDetails.PrincipalType, parentId);
                nodeToAppend.GroupId = adminDetails.ParentPrincipalId;
                nodeToAppend.RoleType = UnifiedGroupMemberTypeEnum.Owner;
            }
            nodeToAppend.PermissionRoles = "Full Control";
            nodeToAppend.GroupName = siteNode.GroupName;
            nodeToAppend.PermissionRoleIDs = siteNode.PermissionRoleIDs;
            nodeToAppend.LinkType = siteNode.LinkType;
            nodeToAppend.PermissionPrincipalType = siteNode.PermissionPrincipalType;
        }


        /// <summary>
        /// Maps an object node with AutoMapper, then stamps the principal's identity flags and the
        /// sort order in AfterMap. The extra mappings run afterwards in array order, so later
        /// actions overwrite earlier ones; null entries are skipped.
        /// </summary>
        private UserAccessSharePointObjectViewModel mapSPONodeToUserOVM(SharePointObjectNode sharePointObjectNode, UserAccessPrincipalViewModel principal, int sortOrder, Action<UserAccessSharePointObjectViewModel>[] additionalMappings = null)
        {
            var vm = _mapper.Map<SharePointObjectNode, UserAccessSharePointObjectViewModel>(sharePointObjectNode, opt =>
            {
                opt.AfterMap((src, dest) =>
                {
                    dest.Principal = principal;
                    dest.PrincipalId = principal.DatabaseId;
                    dest.SortOrder = sortOrder;
                    dest.IsExternalUser = principal.IsExternalUser;
                    dest.SignInEnabled = principal.SignInEnabled;
                    dest.IsDeleted = principal.IsDeleted;
                    dest.Username = principal.Username;
                });
            });

            if (additionalMappings != null)
            {
                foreach (var action in additionalMappings)
                {
                    action?.Invoke(vm);
                }
            }

            return vm;
        }

        /// <summary>
        /// Builds a user row for one group route. Identity comes from _user, access fields from the
        /// group row, and location from the object node.
        /// </summary>
        private UserAccessSharePointObjectViewModel mapGroupHierarchyInfoToUserOVM(GroupHierarchyInfo group, SharePointObjectNode objectForMapping)
        {
            var vm = new UserAccessSharePointObjectViewModel();
            vm.Name = _user.Name;
            vm.Principal = _user;
            vm.PrincipalId = _user.DatabaseId;
            vm.PrincipalType = PrincipalTypeEnum.User;
            vm.DatabaseId = _user.DatabaseId;
            vm.EntityType = EntityTypeEnum.User;
            vm.SortOrder = group.SortOrder;
            vm.PermissionRoles = group.AccessType;
            vm.GivenThrough = group.GivenThrough;
            vm.Details = group.DetailsComplex;
            vm.SignInEnabled = _user.SignInEnabled;
            vm.IsDeleted = _user.IsDeleted;
            vm.IsExternalUser = _user.IsExternalUser;
            vm.IsRootWeb = objectForMapping.IsRootWeb;
            vm.SharePointObjectId = objectForMapping.ID;
            vm.PermissionRoleIDs = group.PermissionRoleIDs;
            vm.GroupName = group.GroupName;
            vm.GroupId = group.GroupId;
            vm.PermissionPrincipalType = group.PermissionPrincipalType;
            vm.LinkType = group.LinkType;
            vm.RoleType = group.RoleType;
            vm.GivenThroughType = group.GivenThroughType;
            vm.SiteCollectionId = objectForMapping.SiteID;
            vm.SharePointObjectUrl = objectForMapping.Url;
            vm.SharePointObjectName = objectForMapping.Name;
            vm.SharePointObjectType = objectForMapping.SharePointObjectTypeID;

            return vm;
        }

        /// <summary>
        /// Builds the extra user row for an administrator on a 'Multiple Access' site, copying the
        /// site's location fields. Sort order -1 is below any value getSortOrderFromSPID returns
        /// for a non-negative base.
        /// </summary>
        private UserAccessSharePointObjectViewModel mapToUserOVM(UserAccessSharePointObjectViewModel site, UserAccessPrincipalViewModel user)
        {
            var vm = new UserAccessSharePointObjectViewModel();
            vm.Name = user.Name;
            vm.Principal = user;
            vm.PrincipalId = user.DatabaseId;
            vm.DatabaseId = user.DatabaseId;
            vm.PrincipalType = PrincipalTypeEnum.User;
            vm.EntityType = EntityTypeEnum.User;
            vm.SortOrder = -1;
            vm.SiteCollectionId = site.SiteCollectionId;
            vm.SignInEnabled = user.SignInEnabled;
            vm.IsDeleted = user.IsDeleted;
            vm.IsExternalUser = user.IsExternalUser;
            vm.IsRootWeb = site.IsRootWeb;
            vm.SharePointObjectId = site.SharePointObjectId;
            vm.SharePointObjectUrl = site.SharePointObjectUrl;
            vm.SharePointObjectName = site.SharePointObjectName;
            vm.SharePointObjectType = site.SharePointObjectType;
            vm.SiteType = site.SiteType;
            return vm;
        }

        /// <summary>
        /// With a null site type the action changes nothing and leaves the mapper's object type in
        /// place.
        /// </summary>
        private Action<UserAccessSharePointObjectViewModel> siteAdditionalMapping(SiteTypeEnum? siteType)
        {
            return dest =>
            {
                if (siteType != null)
                {
                    dest.SharePointObjectType = SharePointObjectTypeEnum.SiteCollection;
                    dest.SiteType = siteType.Value;
                }
            };
        }

        /// <summary>
        /// Disables the node and gives it the marker that the later checks compare against.
        /// </summary>
        private Action<UserAccessSharePointObjectViewModel> noPermissionAdditionalMapping()
        {
            return dest =>
            {
                dest.NodeDisabled = true;
                dest.PermissionRoles = NO_PERMISSIONS;
            };
        }

        /// <summary>
        /// Turns an object node into a row that names the principal, while keeping the object's
        /// location fields from the mapper.
        /// </summary>
        private Action<UserAccessSharePointObjectViewModel> principalAdditionalMapping(UserAccessPrincipalViewModel principal)
        {
            return dest =>
            {
                dest.Name = principal.Name;
                dest.EntityType = principal.EntityType;
                dest.PrincipalType = principal.PrincipalType;
                dest.DatabaseId = principal.DatabaseId;
            };
        }

        /// <summary>
        /// Deferred so the values apply after AutoMapper has run. PermissionRoleIDs collects the
        /// SPIDs of all assignments on the object.
        /// </summary>
        private Action<UserAccessSharePointObjectViewModel> actionPropsMapping(UserPermissionAssignment singlePermissionAssignment, List<UserPermissionAssignment> permissionAssignments)
        {
            return dest =>
            {
                dest.GroupId = singlePermissionAssignment.PrincipalID;
                dest.PermissionRoleIDs = permissionAssignments.Select(p => p.SPID).ToList();
                dest.GroupName = singlePermissionAssignment.DisplayName;
                dest.LinkType = singlePermissionAssignment.GroupSharingLinkKindID;
            };
        }

        /// <summary>
        /// Without an assignment, the result is the base plus _sortOrderAddition. With one, it is
        /// the base plus the SPID's index, or plus 0 when the SPID is not in the list. With ordered
        /// SPIDs [7, 3, 9] and base 4, SPID 9 gives 6, SPID 5 gives 4, and no assignment gives 7.
        /// </summary>
        private int getSortOrderFromSPID(int initialSortOrder, UserPermissionAssignment permissionAssignment)
        {
            if (permissionAssignment == null)
                return initialSortOrder + _sortOrderAddition;
            var index = _orderedPermissionLvlSPIDs.FindIndex(spid => spid == permissionAssignment.SPID);
            return initialSortOrder + ((index != -1) ? index : 0);
        }

        /// <summary>
        /// Relabels an assignment-free node and re-enables it when at least one direct child is not
        /// 'No Permissions'. Only direct children are checked, so callers run this after the
        /// children are built.
        /// </summary>
        private void checkChildrenPermissionRoles(UserAccessSharePointObjectViewModel current)
        {
            foreach (var child in current.Children)
            {
                if (child is UserAccessSharePointObjectViewModel childNode && !childNode.PermissionRoles.Equals(NO_PERMISSIONS))
                {
                    current.NodeDisabled = false;
                    current.PermissionRoles = "Permissions on child object";
                    current.PermissionsOnChildObjectsOnly = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns and removes a scope's bucket, or a new empty list when the scope has none or was
        /// already taken. The removal is what lets buildSpObjectTree stop once the map is empty.
        /// </summary>
        private List<UserPermissionAssignment> getAndRemoveUserPermissions(int scopeId, Dictionary<int, List<UserPermissionAssignment>> permissionMappings)
        {
            if (permissionMappings.TryGetValue(scopeId, out var permissionAssignments))
            {
                permissionMappings.Remove(scopeId);
                return permissionAssignments;
            }
            return new List<UserPermissionAssignment>();
        }

        /// <summary>
        /// Sets the entity type to User by default. Team and EveryoneExceptExternalUsers entries
        /// instead become Team entities with the Team group type and a team or unified-group site
        /// type. The same object is mutated and returned.
        /// </summary>
        private DetailsComplex addEntityMetadata(DetailsComplex details)
        {
            details.EntityType = EntityTypeEnum.User;
            switch (details.PrincipalType)
            {
                case PrincipalTypeEnum.Team:
                    details.SiteType = SiteTypeEnum.Team;
                    details.GroupType = SecurityGroupTypeEnum.Team;
                    details.EntityType = EntityTypeEnum.Team;
                    break;
                case PrincipalTypeEnum.EveryoneExceptExternalUsers:
                    details.SiteType = SiteTypeEnum.UnifiedGroup;
                    details.GroupType = SecurityGroupTypeEnum.Team;
                    details.EntityType = EntityTypeEnum.Team;
                    break;
            }
            return details;
        }

        /// <summary>
        /// A single detail entry naming the principal that grants the administrator right.
        /// </summary>
        private List<DetailsComplex> getAdminDetails(string name, PrincipalTypeEnum principalType, int? groupId)
        {
            return new List<DetailsComplex>
            {
                addEntityMetadata(new DetailsComplex
                {
                    Name = name,
                    PrincipalType = principalType,
                    GroupId = groupId
                })
            };
        }

        /// <summary>
        /// The first entry names the assigning principal, with its group ID from the map or null.
        /// </summary>
        private List<DetailsComplex> getSpecialGroupDetails(GroupInfo specialGroup, UserPermissionAssignment assignment)
        {
            var details = new List<DetailsComplex>
            {
                addEntityMetadata(new DetailsComplex
                {
                    Name = assignment.DisplayName,
                    DatabaseId = assignment.PrincipalID,
                    PrincipalType = (PrincipalTypeEnum)assignment.PrincipalTypeID,
                    GroupId = !_groupIdByPrincipalIdMap.ContainsKey(assignment.PrincipalID) ? (int?)null : _groupIdByPrincipalIdMap[assignment.PrincipalID]
                })
            };

            // A second entry names the special group, unless that group is the assigned principal
            // itself.
            if (specialGroup != null && specialGroup.PrincipalId != assignment.PrincipalID)
            {
                details.Add(addEntityMetadata(new DetailsComplex()
                {
                    DatabaseId = specialGroup.PrincipalId,
                    PrincipalType = PrincipalTypeEnum.Group,
                    Name = specialGroup.DisplayName
                }));
            }

            return details;
        }

        /// <summary>
        /// One entry per detail row of the group row, in order, each with its group ID from the map
        /// or null.
        /// </summary>
        private List<DetailsComplex> getGroupDetails(GroupInfo specialGroup, UserPermissionAssignment assignment, GroupPermissionAssignments singleGroupRow)
        {
            var result = singleGroupRow.DetailsComplex.Select(x => addEntityMetadata(
                new DetailsComplex
                {
                    DatabaseId = x.PrincipalID,
                    PrincipalType = (PrincipalTypeEnum)x.PrincipalTypeID,
                    Name = x.Name,
                    GroupId = !_groupIdByPrincipalIdMap.ContainsKey(x.PrincipalID) ? (int?)null : _groupIdByPrincipalIdMap[x.PrincipalID]
                })).ToList();

            // For a sharing-link assignment, the first entry is flagged as the link; with no
            // entries, nothing is flagged.
            if (assignment.GroupSharingLinkKindID != null && result.Count > 0)
            {
                result[0].IsSharingLink = true;
                result[0].ArtificialGroupType = ArtificialGroupTypeEnum.SharingLink;
            }

            // The special group is appended without comparing it to the assigned principal, unlike
            // in getSpecialGroupDetails.
            if (specialGroup != null)
            {
                result.Add(addEntityMetadata(new DetailsComplex
                {
                    PrincipalType = PrincipalTypeEnum.Group,
                    Name = specialGroup.DisplayName,
                    DatabaseId = specialGroup.PrincipalId
                }));
            }

            return result;
        }
    }
}
