/*
 * Builds a per-user access overview for one selected SharePoint object. It loads the object's
 * hierarchy down to item level, the role assignments on every permission scope in it, the site
 * collection administrators, group memberships and unified-group owners, and merges them into one
 * record per user. loadDataAndAdditionalDataInternal runs these steps in a fixed order, because
 * later steps look up IDs gathered by earlier ones, and then passes each merged record to
 * mapViewModel to become a grid row. Users with access on the selected object are recorded with
 * the groups or admin role that grant it, while users seen only on descendant scopes are marked as
 * having permissions on child objects. The protected members _isGroupOrTeam and
 * _principalIdsInsideGroup are filled during loading and read during mapping, so mapping relies on
 * loading having run first.
 */
using MivaVex.SecurityManager.Business.Utilities.Extensions;
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.ApplicationInsights;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Extensions;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Logger;
using MivaVex.SecurityManager.Base.Models.RemoteModels;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.Standard.Extensions;

namespace MivaVex.SecurityManager.Reports.UserReports
{
    /// <summary>
    /// Registers the report under the user access overview type in the Users category, with a
    /// resource-key description and an empty tag list. The three generic arguments are the row
    /// type, the result collection type and the extra data returned alongside the rows.
    /// </summary>
    [ReportDescriptor(ReportTypeEnum.UserAccessOverview, "Users", "$Resources:Business,Reports.ReportDescription.UserAccessOverview", new ReportTagEnum[] { })]
    public class UserAccessOverviewReport :
        ReportBase<UserAccessOverviewGridViewModel, IEnumerable<UserAccessOverviewGridViewModel>,
            UserAccessOverviewReportAditionalDataDTO>
    {
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        private readonly ISitesRepository             _sitesRepository;
        private readonly IPrincipalRepository         _principalRepository;
        private readonly IUnifiedGroupsRepository     _unifiedGroupsRepository;
        private readonly IMapper _mapper;

        // IDs of principals that are direct children of the connected unified group's members or
        // owners principal. It is filled while loading and checked for each row in mapViewModel to
        // set the group-membership flag.
        protected readonly HashSet<int> _principalIdsInsideGroup;

        // Set to true once the selected site has a connected unified group. It switches
        // mapViewModel between the group-membership rule and the child-object rule.
        protected bool _isGroupOrTeam { get; set; } = false;

        // Stores the repositories and mapper, passes the tenant repository to the base report, and
        // starts with an empty group-membership set.
        public UserAccessOverviewReport(
            ITenantRepository tenantRepository,
            ISitesRepository sitesRepository,
            ISharePointObjectsRepository sharePointObjectsRepository,
            IPrincipalRepository principalRepository,
            IUnifiedGroupsRepository unifiedGroupsRepository,
            IMapper mapper)
            : base(tenantRepository)
        {
            _sitesRepository = sitesRepository;
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _principalRepository = principalRepository;
            _unifiedGroupsRepository = unifiedGroupsRepository;
            _mapper = mapper;

            _principalIdsInsideGroup = new HashSet<int>();

            // Fixes the report's control type to the sites-and-services content variant for every
            // instance.
            ReportSettings.ControlType = ReportControlTypeEnum.ContentTypeForSitesAndServices;
        }

        protected override async Task<(IEnumerable<UserAccessOverviewGridViewModel>, UserAccessOverviewReportAditionalDataDTO)>
            loadDataAndAdditionalDataInternal()
        {
            // Both filters are read with allowAll disabled. Only the first selected site is used
            // to find a connected unified group, and an empty site selection passes 0.
            var spoObjectId = _currentFilters.GetFilterValue<int>(BuiltinFilters.SharePointObjectsFilter, allowAll: false);
            var siteSpId    = _currentFilters.GetFilterValue<int>(BuiltinFilters.SiteCollectionsFilter, allowAll: false);

            var groupData = await _unifiedGroupsRepository.GetUnifiedGroupByConnectedSiteIdAsync(siteSpId.FirstOrDefault());

            var tenantToQuery         = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter, allowAll: false).FirstOrDefault();
            // Translates the selected site IDs into their SharePoint object IDs. mapViewModel
            // compares the first of these with the first selected object to choose the row
            // actions.
            var siteSpIdOnly = await _sitesRepository.GetSharePointObjectIdsFromSiteIds(tenantToQuery, siteSpId.ToList(), _cancellationToken);

            //rootSpObjectInfo + hierarchy
            var spObjectHierarchy = await _sharePointObjectsRepository.GetMappedStructureAsync(
                tenantId: tenantToQuery,
                sharePointObjectsId: spoObjectId,
                level: MivaVex.SecurityManager.Base.Enums.Filters.ContentLevelDisplayEnum.Item,
                cancellationToken: _cancellationToken);

            // Key -1 of the hierarchy holds the root, the selected object itself. Without it there
            // is nothing to report, so an empty row list and a default additional-data object are
            // returned.
            if (!spObjectHierarchy.ContainsKey(-1) || !spObjectHierarchy[-1].Any())
            {
                return (new List<UserAccessOverviewGridViewModel>(), new UserAccessOverviewReportAditionalDataDTO());
            }

            // Only the first entry under key -1 is treated as the root. Its permission scope
            // decides what counts as direct access below.
            var rootSpObjectInfo = spObjectHierarchy[-1][0];

            // get unique role assignments
            var rawData = await _sharePointObjectsRepository.GetRoleAssignmentsForScopeIdsAsync(
                tenantId: tenantToQuery,
                scopeIds: new FilterValue<int>(spObjectHierarchy.Values.SelectMany(x => x.Select(y => y.PermissionScopeID)).Distinct()),
                principalIDs: FilterValue<int>.AllSelected,
                principalTypeIDs: FilterValue<int>.AllSelected,
                principalStatusIDs: FilterValue<int>.AllSelected,
                permissionLevelIDs: FilterValue<int>.AllSelected,
                cancellationToken: _cancellationToken);
            
            // Role assignments cover the distinct permission scopes of every object in the
            // hierarchy, root and descendants alike, for all principals, types, statuses and
            // levels. Materialising them once lets the many passes below reuse the list.
            var resolvedRawData = rawData.ToList();

            // Collects every non-user principal holding a role assignment anywhere in the
            // hierarchy; these are the groups whose memberships are expanded below.
            var flattenData = resolvedRawData.Where(x => x.PrincipalTypeID != (int)PrincipalTypeEnum.User).Select(x => x.PrincipalID).Distinct().ToList();

            var siteColAdmins = (await _sitesRepository.GetAdministrators(
                tenantId: tenantToQuery,
                siteCollectionFilter: siteSpId,
                cancellationToken: _cancellationToken)).ToList();
            // Non-user site collection admins are appended so their members are resolved too; the
            // list is not deduplicated again after this append.
            flattenData.AddRange(
                siteColAdmins
                    .Where(x => x.PrincipalType != PrincipalTypeEnum.User)
                    .Select(x => x.PrincipalID));

            // Maps each group to all its role-assignment rows across all scopes. The upward walk
            // later takes permission titles from here.
            var rootGroupsLookup = resolvedRawData
                .Where(x => x.PrincipalTypeID != (int)PrincipalTypeEnum.User)
                .GroupBy(x => x.PrincipalID)
                .ToDictionary(
                    x => x.Key,
                    x => x.ToList()
                );

            // Groups that are site collection admins. Any user whose membership chain has one of
            // these as its root group gets Full Control through Site Admins.
            var adminsGroupsLookup = siteColAdmins
                .Where(x => x.PrincipalType != PrincipalTypeEnum.User)
                .GroupBy(x => x.PrincipalID)
                .ToDictionary(
                    x => x.Key,
                    x => x.ToList());

            // Principals with at least one assignment on the root's own permission scope. This
            // separates direct access from access only on child objects, for users and groups
            // alike.
            var principalsWithDirectRoleAssignmentsOnCurrent = new HashSet<int>(resolvedRawData
                .Where(x => x.ScopeID == rootSpObjectInfo.PermissionScopeID)
                .Select(x => x.PrincipalID));

            // get groups + their subgroups
            var allGroups = await _principalRepository.GetGroupMembers(
                tenantDatabaseId: tenantToQuery,
                groupPrincipalIDs: new FilterValue<int>(flattenData),
                principalTypeIDs: FilterValue<int>.AllSelected,
                principalStatusIDs: FilterValue<int>.AllSelected,
                cancellationToken: _cancellationToken);

            // Membership rows are deduplicated by one long key mixed from PrincipalID,
            // RootParentID and ParentID with multiply-and-xor steps, where a null ParentID
            // contributes 0. Rows repeating a principal under the same parent and root collapse to
            // one.
            var groupsWithHierarchy = allGroups.ToList().DistinctBy(x => ((2166136261L ^ x.PrincipalID) * 16777619L ^ x.RootParentID) * 16777619L ^ (x.ParentID?.GetHashCode() ?? 0) * 16777619).ToList();

            // Owners are fetched only for admin principals of unified-group sites whose name ends
            // in "_o". Their user rows are later treated as site admins.
            var groupOwners = await _principalRepository.GetGroupOwners(
                tenantToQuery,
                new FilterValue<int>(siteColAdmins.Where(x => x.SiteType.IsUnifiedGroup() && x.Name.EndsWith("_o")).Select(x => x.PrincipalID).Distinct()),
                FilterValue<int>.AllSelected,
                FilterValue<int>.AllSelected,
                _cancellationToken);

            //handling unified group supporting SGs
            if (groupData != null)
            {
                // Marks the report as running on a group-connected site, so mapViewModel shows the
                // membership flag only for the IDs gathered here.
                _isGroupOrTeam = true;
                if (groupData.MembersPrincipalID != null)
                {
                    // Only direct children of the members principal are taken, by ParentID
                    // equality, so users reached through nested groups are not added.
                    _principalIdsInsideGroup.AddRange(groupsWithHierarchy.Where(fm => fm.ParentID == groupData.MembersPrincipalID).Select(fm => fm.PrincipalID));
                }

                if (groupData.OwnersPrincipalID != null)
                {
                    // Owners are matched the same way, against the owners principal.
                    _principalIdsInsideGroup.AddRange(groupOwners.Where(go => go.ParentID == groupData.OwnersPrincipalID).Select(go => go.PrincipalID));
                }
            }

            // userAccessDictionary holds users with access on the selected object.
            // pendingAddedUsersLookup holds users seen only on other scopes, who are added at the
            // end unless another path gave them access on the root.
            var userAccessDictionary = new Dictionary<int, UserAccessInfo>();
            var pendingAddedUsersLookup = new Dictionary<int, UserAccessInfo>();

            foreach (var permission in
                resolvedRawData.Where(x => x.PrincipalTypeID == (int)PrincipalTypeEnum.User))
            {
                // Once a user has any assignment on the root scope, every one of that user's rows,
                // child scopes included, adds its title here under Given Directly. Users with none
                // go to the pending list, where the first row seen wins.
                if (principalsWithDirectRoleAssignmentsOnCurrent.Contains(permission.PrincipalID))
                {
                    if (!userAccessDictionary.ContainsKey(permission.PrincipalID))
                    {
                        userAccessDictionary.Add(permission.PrincipalID, new UserAccessInfo
                        {
                            DisplayName = permission.PrincipalName,
                            PrincipalId = permission.PrincipalID,
                            GivenThrough = new HashSet<string>(),
                            PermissionTitle = new HashSet<string>(),
                            Name = permission.PrincipalUsername,
                            SignInEnabled = permission.AccountEnabled,
                            IsDeleted = permission.IsDeleted,
                            IsExternalUser = permission.ExternalUser
                        });
                    }

                    userAccessDictionary[permission.PrincipalID].GivenThrough.Add("Given Directly");
                    userAccessDictionary[permission.PrincipalID].PermissionTitle.Add(permission.Title);
                }
                else if (!pendingAddedUsersLookup.ContainsKey(permission.PrincipalID))
                {
                    pendingAddedUsersLookup.Add(permission.PrincipalID, new UserAccessInfo
                    {
                        DisplayName = permission.PrincipalName,
                        PrincipalId = permission.PrincipalID,
                        GivenThrough = new HashSet<string>(),
                        PermissionTitle = new HashSet<string>(),
                        Name = permission.PrincipalUsername,
                        SignInEnabled = permission.AccountEnabled,
                        IsDeleted = permission.IsDeleted,
                        IsExternalUser = permission.ExternalUser
                    });
                }
            }

            // User owners of the unified group get the same Site Admins and Full Control entry as
            // direct site collection admins. The sets absorb the duplicate if a user is both.
            foreach (var owner in groupOwners.Where(x => x.PrincipalType == PrincipalTypeEnum.User))
            {
                if (!userAccessDictionary.ContainsKey(owner.PrincipalID))
                {
                    userAccessDictionary.Add(owner.PrincipalID, new UserAccessInfo
                    {
                        DisplayName = owner.DisplayName,
                        PrincipalId = owner.PrincipalID,
                        GivenThrough = new HashSet<string>(),
                        PermissionTitle = new HashSet<string>(),
                        Name = owner.Name,
                        SignInEnabled = owner.AccountEnabled,
                        IsDeleted = owner.IsDeleted,
                        IsExternalUser = owner.ExternalUser
                    });
                }

                userAccessDictionary[owner.PrincipalID].GivenThrough.Add("Site Admins");
                userAccessDictionary[owner.PrincipalID].PermissionTitle.Add("Full Control");
            }

            // The order against the owners loop does not change the outcome, since GivenThrough
            // and PermissionTitle are sets.
            foreach (var admin in siteColAdmins
                .Where(x => x.PrincipalType == PrincipalTypeEnum.User))
            {
                if (!userAccessDictionary.ContainsKey(admin.PrincipalID))
                {
                    userAccessDictionary.Add(admin.PrincipalID, new UserAccessInfo
                    {
                        DisplayName = admin.DisplayName,
                        PrincipalId = admin.PrincipalID,
                        GivenThrough = new HashSet<string>(),
                        PermissionTitle = new HashSet<string>(),
                        Name = admin.Name,
                        SignInEnabled = admin.AccountEnabled,
                        IsDeleted = admin.IsDeleted,
                        IsExternalUser = admin.ExternalUser
                    });
                }

                userAccessDictionary[admin.PrincipalID].GivenThrough.Add("Site Admins");
                userAccessDictionary[admin.PrincipalID].PermissionTitle.Add("Full Control");
            }

            // Each group ID maps to all its membership rows, one per parent it sits in. The walk
            // below climbs through these rows from a user's parent group upward.
            var groupLookup = groupsWithHierarchy
                .Where(x => x.PrincipalType != PrincipalTypeEnum.User)
                .GroupBy(x => x.PrincipalID)
                .ToDictionary(
                    x => x.Key,
                    x => x.ToList()
                );

            // Only users reached through a group, that is rows with a ParentID, are considered;
            // user rows without a parent are skipped.
            foreach (var user in groupsWithHierarchy.Where(x => x.PrincipalType == PrincipalTypeEnum.User))
            {
                if (user.ParentID.HasValue)
                {
                    // A disabled user is dropped when the first raw assignment row of its parent
                    // group carries sharing-link kind 2 or 3. Enabled users always continue past
                    // this check.
                    if (user.AccountEnabled == false)
                    {
                        var spRow = resolvedRawData.FirstOrDefault(x => x.PrincipalID == user.ParentID.Value);
                        if (spRow != null && spRow.GroupSharingLinkKindID.HasValue &&
                            (spRow.GroupSharingLinkKindID == 3 ||
                             spRow.GroupSharingLinkKindID == 2))
                        {
                            continue;
                        }
                    }

                    var currentPermission = new HashSet<string>();
                    var currentGiven      = new HashSet<string>();

                    // The root group of the chain, not the direct parent, is checked against the
                    // admin groups.
                    if (adminsGroupsLookup.ContainsKey(user.RootParentID))
                    {
                        currentPermission.Add("Full Control");
                        currentGiven.Add("Site Admins");
                    }

                    // The indexer needs the parent group to have a non-user row in
                    // groupsWithHierarchy; a missing key throws KeyNotFoundException.
                    var resolvedGroups = groupLookup[user.ParentID.Value];
                    var resolvedParents = new HashSet<int>();
                    // Walks up the group chain one level per pass. Example: user U in group A, A a
                    // member of B, B top-level. Pass one uses A's rows, adds A's name and, if A
                    // has an assignment on the root scope, all of A's titles. A's row points to B,
                    // so pass two uses B's rows and adds B the same way. B has no ParentID, so the
                    // next level is empty and the loop ends.
                    while (resolvedGroups.Any())
                    {
                        currentGiven.AddRange(resolvedGroups.Select(x => x.DisplayName));

                        // A group's titles count only if the group is assigned on the root scope.
                        // Its titles come from all its assignment rows, child scopes included.
                        currentPermission.UnionWith(resolvedGroups.Where(x =>
                            principalsWithDirectRoleAssignmentsOnCurrent.Contains(x.PrincipalID) &&
                            rootGroupsLookup.ContainsKey(x.PrincipalID))
                            .SelectMany(x => rootGroupsLookup[x.PrincipalID].Select(y => y.Title)));

                        // Visited groups are remembered so a parent already expanded is not walked
                        // again. This ends the loop even when memberships form a cycle.
                        resolvedParents.UnionWith(resolvedGroups.Select(x => x.PrincipalID));

                        //only child groups
                        var nextLevelResolvedGroups = resolvedGroups.Where(x => x.ParentID.HasValue && !resolvedParents.Contains(x.ParentID.Value)).SelectMany(x => groupLookup[x.ParentID.Value]);

                        resolvedGroups = nextLevelResolvedGroups.ToList();
                    }
                    // Group names are recorded as the grant path only if some permission was
                    // found. Otherwise the user waits in the pending list, like child-only direct
                    // users.
                    if (currentPermission.Any())
                    {
                        if (!userAccessDictionary.ContainsKey(user.PrincipalID))
                        {
                            userAccessDictionary.Add(user.PrincipalID, new UserAccessInfo
                            {
                                DisplayName          = user.DisplayName,
                                PrincipalId          = user.PrincipalID,
                                GivenThrough         = new HashSet<string>(),
                                PermissionTitle      = new HashSet<string>(),
                                Name                 = user.Name,
                                SignInEnabled        = user.AccountEnabled,
                                IsDeleted            = user.IsDeleted,
                                IsExternalUser       = user.ExternalUser
                            });
                        }

                        userAccessDictionary[user.PrincipalID].GivenThrough.AddRange(currentGiven);
                        userAccessDictionary[user.PrincipalID].PermissionTitle.AddRange(currentPermission);
                    }
                    else if (!pendingAddedUsersLookup.ContainsKey(user.PrincipalID))
                    {
                        pendingAddedUsersLookup.Add(user.PrincipalID, new UserAccessInfo
                        {
                            DisplayName          = user.DisplayName,
                            PrincipalId          = user.PrincipalID,
                            GivenThrough         = new HashSet<string>(),
                            PermissionTitle      = new HashSet<string>(),
                            Name                 = user.Name,
                            SignInEnabled        = user.AccountEnabled,
                            IsDeleted            = user.IsDeleted,
                            IsExternalUser       = user.ExternalUser
                        });
                    }
                }
            }

            //add child only users
            foreach (var childOnlyUserKeyValue in pendingAddedUsersLookup)
            {
                // Pending users who never gained access on the selected object are added with a
                // single child-object label. They also get the flag mapViewModel uses to leave
                // their membership flag empty when no unified group is connected.
                if (!userAccessDictionary.ContainsKey(childOnlyUserKeyValue.Key))
                {
                    userAccessDictionary.Add(childOnlyUserKeyValue.Key, childOnlyUserKeyValue.Value);
                    userAccessDictionary[childOnlyUserKeyValue.Key].PermissionTitle.Add("Permissions on child object");
                    userAccessDictionary[childOnlyUserKeyValue.Key].HasPermissionsOnChildObjects = true;
                }
            }

            // Profile details are fetched for exactly the user IDs in the final dictionary.
            var userDetails = await _principalRepository.GetAllUsersDetails(
                tenantId: tenantToQuery,
                userSubordinates: new PointUserSubordinates
                {
                    DatabaseIdsWithPermissions = new HashSet<int>(userAccessDictionary.Select(u => u.Value.PrincipalId))
                },
                cancellationToken: _cancellationToken);

            var userDetailsSet = new HashSet<UserInfo>(userDetails);

            // Rows are mapped in parallel, so they are collected in a ConcurrentBag, which accepts
            // concurrent adds but keeps no order. mapViewModel only reads the shared fields during
            // this step.
            var result = new ConcurrentBag<UserAccessOverviewGridViewModel>();

            userAccessDictionary.Values.AsParallel().ForAll(item =>
            {
                result.Add(mapViewModel(item, siteSpIdOnly, spoObjectId, userDetailsSet));
            });

            // Sorting on Name replaces the bag's arbitrary order. OrderBy is deferred, so the sort
            // runs when the caller enumerates the result.
            var orderedResult = result.OrderBy(x => x.Name);

            // The additional data carries only whether the root object has unique role
            // assignments.
            return (orderedResult,
            new UserAccessOverviewReportAditionalDataDTO() { ObjectHasUniquePermissions = rootSpObjectInfo.HasUniqueRoleAssignments });
        }

        // Maps one merged user record to a grid row through AutoMapper, then fills report-specific
        // fields in an AfterMap callback attached to this call.
        protected UserAccessOverviewGridViewModel mapViewModel(UserAccessInfo item, List<int> siteSpId, FilterValue<int> spoObjectId, HashSet<UserInfo> userDetailsSet)
        {
            var viewModel = _mapper.Map<UserAccessInfo, UserAccessOverviewGridViewModel>(item, opt =>
            {
                opt.AfterMap((src, dest) =>
                {
                    // Row actions depend on whether the first selected site's object ID equals the
                    // first selected object ID. With both lists empty, both sides are 0 and the
                    // test is true.
                    dest.Actions = ActionsHelper.GetActions(siteSpId.FirstOrDefault() == spoObjectId.FirstOrDefault(), ReportType);

                    if (_isGroupOrTeam)
                    {
                        // With a connected group, the flag is true for IDs gathered from its
                        // members and owners and null for everyone else.
                        dest.IsConnectedUnifiedGroupMemberOrRootWebMember = _principalIdsInsideGroup.Contains(src.PrincipalId) ? true : default(bool?);
                    }
                    else
                    {
                        // Without a connected group, the flag is true for everyone with access on
                        // the selected object and null for child-only users.
                        dest.IsConnectedUnifiedGroupMemberOrRootWebMember =
                        src.HasPermissionsOnChildObjects == true ? default(bool?) : true;
                    }

                    // Details are matched on the mapped DatabaseId by a linear scan of the set.
                    // Rows without a match keep the values AutoMapper gave them.
                    var userDetails = userDetailsSet.FirstOrDefault(u => u.PrincipalID == dest.DatabaseId);
                    if (userDetails != null)
                    {
                        dest.LastLoggedIn = userDetails.LastLoggedIn;
                        dest.Roles = userDetails.Roles;
                        dest.Department = userDetails.Department;
                        dest.Email = userDetails.Email;
                        dest.Username = userDetails.Name;
                    }
                });
            });
            return viewModel;
        }
    }
}
