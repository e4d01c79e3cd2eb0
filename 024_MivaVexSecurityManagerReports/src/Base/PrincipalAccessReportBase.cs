/*
 * Builds one user's access tree for a permission report, then adds site admin data to it.
 * buildUsersSpObjectTreeAsync groups the user's permission assignments by scope ID. It maps each
 * permitted root web to a site node and recursively attaches child objects. Each scope's
 * assignments are removed from the shared dictionary when first claimed, so a scope ID is matched
 * at most once and parents claim before their descendants. Nodes without their own assignments
 * show "No Permissions" until a child with rights relabels them. appendAdminDataToPermissionNodes
 * runs on the finished tree: it labels sites where the user is admin, drops sites still without
 * rights, and adds selected admin-only sites.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels;
using MivaVex.SecurityManager.Business.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Reports.Base
{
    /// <summary>
    /// Shared base for principal access reports; subclasses get the repositories and mapper and
    /// call the two protected tree-building methods.
    /// </summary>
    public abstract class PrincipalAccessReportBase<TViewModel, TReportData> : ReportBase<TViewModel, TReportData>
        where TViewModel : TreeListData, new()
    {
        #region Fields
        protected readonly ISitesRepository _sitesRepository;
        protected readonly IPrincipalRepository _principalRepository;
        protected readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        protected readonly IMapper _mapper;

        public PrincipalAccessReportBase(
            ITenantRepository tenantRepository,
            ISitesRepository sitesRepository,
            IPrincipalRepository principalRepository,
            ISharePointObjectsRepository sharePointObjectsRepository,
            IMapper mapper) : base(tenantRepository)
        {
            _sitesRepository = sitesRepository;
            _principalRepository = principalRepository;
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _mapper = mapper;
            // Every report built on this base is rendered with the report viewer control.
            ReportSettings.ControlType = ReportControlTypeEnum.ReportViewer;
        }
        #endregion Fields

        /// <summary>
        /// Returns a nameless wrapper node whose children are the user's site nodes, sorted by
        /// name; it is an empty node when there is nothing to show or an error occurs.
        /// </summary>
        protected AccessReportSharePointObjectViewModel buildUsersSpObjectTreeAsync(UserAccessPrincipalViewModel user, List<UserPermissionAssignment> userPermissionAssignments, HashSet<int> scIdsWithPermissions, Dictionary<int, List<SharePointObjectNode>> sharePointObjectsMappings, Dictionary<int, SiteInfoBase> siteInfosById)
        {
            // Null or empty assignments return a node with no children before any lookup runs.
            if (userPermissionAssignments == null || !userPermissionAssignments.Any())
            {
                return new AccessReportSharePointObjectViewModel();
            }

            // Example: assignments with scope IDs 5, 5, 9 become {5: [a, b], 9: [c]}.
            Dictionary<int, List<UserPermissionAssignment>> permissionMappings = new Dictionary<int, List<UserPermissionAssignment>>();
            foreach (var permissionAssignment in userPermissionAssignments)
            {
                if (!permissionMappings.ContainsKey(permissionAssignment.ScopeID))
                {
                    permissionMappings[permissionAssignment.ScopeID] = new List<UserPermissionAssignment>();
                }

                permissionMappings[permissionAssignment.ScopeID].Add(permissionAssignment);
            }

            try
            {
                List<AccessReportSharePointObjectViewModel> rootNodes = new List<AccessReportSharePointObjectViewModel>();
                // Key -1 holds top-level objects; only root webs whose SiteID is in
                // scIdsWithPermissions become roots, and a missing key yields none.
                var rootWebs = sharePointObjectsMappings.ContainsKey(-1) ? sharePointObjectsMappings[-1].Where(rootWeb => rootWeb.IsRootWeb && scIdsWithPermissions.Contains(rootWeb.SiteID)).ToList() : new List<SharePointObjectNode>();
                foreach (var rootWeb in rootWebs)
                {
                    // Root webs with no entry in siteInfosById are skipped entirely.
                    if (siteInfosById.TryGetValue(rootWeb.SiteID, out var basicSiteData))
                    {
                        // Actions are computed last inside AfterMap, because they read the type
                        // and site type set just before.
                        var rootNode = _mapper.Map<SharePointObjectNode, AccessReportSharePointObjectViewModel>(rootWeb, opt =>
                        {
                            opt.AfterMap((src, dest) =>
                            {
                                dest.SharePointObjectType = SharePointObjectTypeEnum.Site;
                                dest.SiteType = basicSiteData.SiteType;
                                dest.Actions = ActionsHelper.GetActions(dest, ReportType);
                                dest.Principal = user;
                                dest.PrincipalId = user.DatabaseId;
                            });
                        });
                        // Claiming the root's scope first leaves nothing under that scope ID for
                        // children that share it.
                        var pNode = getAndRemoveUserPermissions(rootNode.PermissionScopeID, permissionMappings);
                        populateNodePermissionProperties(user.DatabaseId, pNode, rootNode);

                        rootNodes.Add(rootNode);
                        buildSpObjectTree(rootNode, sharePointObjectsMappings, permissionMappings);

                        // Runs after the subtree is built, so child permission labels already
                        // exist to inspect.
                        if (rootNode.PermissionRoles.Equals("No Permissions"))
                        {
                            checkChildrenPermissionRoles(rootNode);
                        }
                    }
                }

                var children = rootNodes.OrderBy(x => x.Name);
                var rootNodeWithSites = new AccessReportSharePointObjectViewModel();
                rootNodeWithSites.Children.AddRange(children);

                return rootNodeWithSites;
            }
            catch (Exception e)
            {
                LogManager.WriteException(e);
                return new AccessReportSharePointObjectViewModel();
            }
        }

        /// <summary>
        /// Fills provided child view model UI with permission data.
        /// </summary>
        /// <param name="principalId">Principal</param>
        /// <param name="permissionAssignments">Permissions</param>
        /// <param name="child">Node to populate</param>
        private void populateNodePermissionProperties(int principalId, List<UserPermissionAssignment> permissionAssignments, AccessReportSharePointObjectViewModel child)
        {
            // Duplicates are removed while keeping first-seen order; for example ["Read", "Edit",
            // "Read"] becomes "Read, Edit", and an empty list gives "".
            string mergeListDistinct(List<string> inputValues)
            {
                if (inputValues.Count == 0)
                {
                    return "";
                }

                return string.Join(", ", inputValues.Distinct().ToArray());
            }

            if (permissionAssignments.Any())
            {
                List<string> roleNames = new();
                List<string> givenThroughNames = new();
                foreach (var pAssignment in permissionAssignments)
                {
                    roleNames.Add(pAssignment.RoleTitle);
                    // Counts as direct when the assignment's principal is this user, or when the
                    // negated sharing-link kind equals the ID; for example kind 3 matches
                    // principal -3. A null kind becomes 0.
                    bool isGivenDirectly =
                        pAssignment.PrincipalID == principalId ||
                        -pAssignment.GroupSharingLinkKindID.GetValueOrDefault(0) == principalId;

                    givenThroughNames.Add(isGivenDirectly ? "Given Directly" : pAssignment.DisplayName);
                }

                child.GivenThrough = mergeListDistinct(givenThroughNames);
                child.PermissionRoles = mergeListDistinct(roleNames);
            }
            else
            {
                // With no assignments the node is disabled and labeled;
                // checkChildrenPermissionRoles may relabel it later.
                child.NodeDisabled = true;
                child.PermissionRoles = "No Permissions";
            }
        }

        /// <summary>
        /// Attaches qualifying children of current and returns true if at least one was attached.
        /// </summary>
        private bool buildSpObjectTree(AccessReportSharePointObjectViewModel current, Dictionary<int, List<SharePointObjectNode>> sharePointObjectsMappings, Dictionary<int, List<UserPermissionAssignment>> permissionMappings)
        {
            // Once every scope has been claimed, recursion stops early and no further children are
            // attached.
            if (!permissionMappings.Any())
            {
                return false;
            }

            int principalId = current.PrincipalId;
            int databaseId = current.DatabaseId;

            // The ordering puts false before true: other types first, then folders, then list
            // instances, each group sorted by name.
            var spObjectsUnderCurrent = !sharePointObjectsMappings.ContainsKey(databaseId) ?
                                        new List<SharePointObjectNode>() :
                                        sharePointObjectsMappings[databaseId].OrderBy(x => x.SharePointObjectTypeID == SharePointObjectTypeEnum.ListInstance)
                                                                             .ThenBy(x => x.SharePointObjectTypeID == SharePointObjectTypeEnum.Folder)
                                                                             .ThenBy(x => x.Name).ToList();

            bool hasPermissionOnAnyChildAsset = false;
            foreach (var so in spObjectsUnderCurrent)
            {
                var soViewModel = _mapper.Map<SharePointObjectNode, AccessReportSharePointObjectViewModel>(so, opt =>
                {
                    opt.AfterMap((src, dest) =>
                    {
                        dest.Principal = current.Principal;
                        // Reads current.Principal, so the parent node must already carry a
                        // principal; root nodes set it in their AfterMap.
                        dest.PrincipalId = current.Principal.DatabaseId;
                        dest.Actions = ActionsHelper.GetActions(dest, ReportType);
                    });
                });

                // Permissions are claimed before recursing, so this node takes its scope before
                // any descendant can.
                var spObjPermissions = getAndRemoveUserPermissions(soViewModel.PermissionScopeID, permissionMappings);
                bool hasPermissions = spObjPermissions.Any();
                populateNodePermissionProperties(principalId, spObjPermissions, soViewModel);

                // Folders are not descended into; they count as having no permitted descendants.
                bool hasPermissionsOnAnyDescendant = soViewModel.SharePointObjectType == SharePointObjectTypeEnum.Folder ? false : buildSpObjectTree(soViewModel, sharePointObjectsMappings, permissionMappings);

                // Called after recursion so the node's own children are present to inspect.
                if (!hasPermissions)
                {
                    checkChildrenPermissionRoles(soViewModel);
                }

                // A child is kept only if it is unique or has a permitted descendant, and also has
                // its own rights or a permitted descendant. A non-unique node with rights but no
                // permitted descendants is dropped.
                if (soViewModel.IsUnique || hasPermissionsOnAnyDescendant)
                {
                    if (hasPermissions | hasPermissionsOnAnyDescendant)
                    {
                        hasPermissionOnAnyChildAsset = true;
                        current.Children.Add(soViewModel);
                    }
                }
            }

            return hasPermissionOnAnyChildAsset;
        }

        /// <summary>
        /// Modifies permissions tree provided as a first argument and returns it are root node with appended child nodes for sites where user is admin (and doesn't have any other rights).
        /// </summary>
        /// <param name="user">User</param>
        /// <param name="selectedSiteIDs">Selection</param>
        /// <param name="rootNodeWithSites">Complete permissions tree</param>
        /// <param name="siteAdminMap">Admin mappings</param>
        /// <param name="siteInfoBase">Extra information about sites</param>
        protected AccessReportSharePointObjectViewModel appendAdminDataToPermissionNodes(UserAccessPrincipalViewModel user, List<int> selectedSiteIDs, AccessReportSharePointObjectViewModel rootNodeWithSites, CheckUsersAreAdministratorsResult siteAdminMap, Dictionary<int, SiteInfoBase> siteInfoBase)
        {
            var rootSiteCollectionNodes = new List<AccessReportSharePointObjectViewModel>();
            var finishedSites = new HashSet<int>();
            // Admin lookups below use the user's database ID for every site.
            int userId = user.DatabaseId;
            foreach (var childNode in rootNodeWithSites.Children)
            {
                if (childNode is AccessReportSharePointObjectViewModel childNodeModel)
                {
                    // A missing site collection ID becomes -1 for both the finished set and the
                    // admin lookup.
                    int scId = childNodeModel.SiteCollectionId ?? -1;
                    // Added even when the node is dropped below, so that site is not re-added as
                    // an admin-only node.
                    finishedSites.Add(scId);
                    if (siteAdminMap.IsUserAdmin(scId, userId))
                    {
                        appendAdminData(childNodeModel, siteAdminMap);
                    }

                    // Checked after appendAdminData, so admin sites that had no other rights
                    // survive. Nodes relabeled "Permissions on child object" also survive.
                    if (childNodeModel.PermissionRoles != "No Permissions")
                    {
                        rootSiteCollectionNodes.Add(childNodeModel);
                    }
                }
            }

            // Selected sites absent from the tree; they become nodes only if the user is admin and
            // site info exists.
            var skippedSites = selectedSiteIDs.Where(sc => !finishedSites.Contains(sc));
            foreach (var sc in skippedSites)
            {
                if (siteAdminMap.IsUserAdmin(sc, userId) && siteInfoBase.ContainsKey(sc))
                {
                    var scNode = _mapper.Map<SiteInfoBase, AccessReportSharePointObjectViewModel>(siteInfoBase[sc], opt =>
                    {
                        opt.AfterMap((src, dest) =>
                        {
                            dest.Principal = user;
                            dest.PrincipalId = user.DatabaseId;
                            dest.Actions = ActionsHelper.GetActions(dest, ReportType);
                        });
                    });
                    appendAdminData(scNode, siteAdminMap);
                    rootSiteCollectionNodes.Add(scNode);
                }
            }

            // Replaces the children with the kept and added site nodes, sorted by name.
            rootNodeWithSites.Children = new List<TreeListData>(rootSiteCollectionNodes.OrderBy(s => s.Name));

            return rootNodeWithSites;
        }

        /// <summary>
        /// Inspects direct children only and stops at the first one with rights. Because it runs
        /// after each subtree is built, a relabeled child also counts, so labels propagate upward.
        /// </summary>
        private void checkChildrenPermissionRoles(AccessReportSharePointObjectViewModel current)
        {
            foreach (var child in current.Children)
            {
                if (child is AccessReportSharePointObjectViewModel childModel)
                {
                    if (!childModel.PermissionRoles.Equals("No Permissions"))
                    {
                        current.NodeDisabled = false;
                        current.PermissionRoles = "Permissions on child object";
                        current.PermissionsOnChildObjectsOnly = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Take-once lookup: the entry is removed, so a second call with the same scope ID returns
        /// an empty list.
        /// </summary>
        private List<UserPermissionAssignment> getAndRemoveUserPermissions(int scopeId, Dictionary<int, List<UserPermissionAssignment>> permissionMappings)
        {
            if (permissionMappings.TryGetValue(scopeId, out var permissions))
            {
                permissionMappings.Remove(scopeId);
                return permissions;
            }
            return new List<UserPermissionAssignment>();
        }

        private static void appendAdminData(AccessReportSharePointObjectViewModel siteNode, CheckUsersAreAdministratorsResult adminsMap)
        {
            // Private sites always get the Owner label and are never marked as only-admin.
            if (siteNode.SiteType == SiteTypeEnum.Private)
            {
                siteNode.IsOnlySiteAdmin = false;
                siteNode.PermissionRoles = UserRoleTypeEnum.Owner.GetDescription();
            }
            else
            {
                // Example: a group site with a single admin gets the CollectionOwner description;
                // a non-group site with several admins gets Owner.
                bool isOnlyAdmin = adminsMap.HasSiteOnlyOneAdmin(siteNode.SiteCollectionId ?? -1);
                siteNode.IsOnlySiteAdmin = isOnlyAdmin;
                siteNode.PermissionRoles = 
                    siteNode.SiteType.IsGroup() ?
                    (isOnlyAdmin ? UserRoleTypeEnum.CollectionOwner.GetDescription() : UserRoleTypeEnum.CollectionAdmin.GetDescription())
                    : (isOnlyAdmin ? UserRoleTypeEnum.Admin.GetDescription() : UserRoleTypeEnum.Owner.GetDescription());
            }

            // Basic sites report "Site Admins" as the source of rights; every other site type
            // reports "Owners".
            siteNode.GivenThrough = siteNode.SiteType == SiteTypeEnum.Basic ? "Site Admins" : "Owners";
        }
    }
}
