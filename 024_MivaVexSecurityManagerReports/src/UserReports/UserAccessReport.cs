
/*
 * Builds the User Access report as a flat tree with one node per selected principal, each holding
 * that principal's permission nodes across the sites the caller may see. loadDataInternal reads
 * the filters, narrows sites to active ones with a SharePoint object, and returns an empty model
 * when nothing is left. Otherwise it starts several repository queries concurrently, awaits them
 * together, then walks principals by display name. For each one it builds group owner and member
 * chains through filterGroupPermissionsAndFillDetails and groupPermissionRecursion, then passes
 * them to buildUsersSpObjectTreeAsync and appendAdminDataToPermissionNodes.
 */
using MivaVex.SecurityManager.Business.Utilities.Extensions;

namespace MivaVex.SecurityManager.Reports.UserReports
{
    #region Using directives

    using AutoMapper;
    using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
    using MivaVex.SecurityManager.Base.Enums;
    using MivaVex.SecurityManager.Base.Enums.Filters;
    using MivaVex.SecurityManager.Base.Enums.Reports;
    using MivaVex.SecurityManager.Base.Interfaces.Repositories;
    using MivaVex.SecurityManager.Base.Reports;
    using MivaVex.SecurityManager.Base.RepositoryDataTypes;
    using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
    using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
    using MivaVex.SecurityManager.Base.RoleBasedSecurity;
    using MivaVex.SecurityManager.Business.Filters;
    using MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels;
    using MivaVex.SecurityManager.Reports.Base;
    using MivaVex.SecurityManager.Reports.Utilities.Attributes;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Web.Management;


    #endregion Using directives

    /// <summary>
    /// Registers the report under ReportTypeEnum.UserAccess with the Governance and Security tags;
    /// data and export rows are both FlatTreeListData.
    /// </summary>
    [ReportDescriptor(ReportTypeEnum.UserAccess, "User Access", "$Resources:Business,Reports.ReportDescription.UserPermissionsDetails",
        ReportTagEnum.Governance, ReportTagEnum.Security)]
    public class UserAccessReport :
        ImprovedPrincipalAccessReportBase<FlatTreeListData, FlatTreeListData>
    {
        #region Constructors

        public UserAccessReport(
            ITenantRepository tenantRepository,
            ISitesRepository sitesRepository,
            IPrincipalRepository principalRepository,
            ISharePointObjectsRepository sharePointObjectsRepository,
            IReportRepository reportRepository,
            IUnifiedGroupsRepository unifiedGroupsRepository,
            IMapper mapper)
            : base(tenantRepository, sitesRepository, principalRepository, sharePointObjectsRepository, reportRepository, unifiedGroupsRepository, mapper)
        {
            // The principals filter has DisableAllFilterSelectionMode set to true, so its settings
            // are built here rather than taking the defaults used by the other two filters.
            var principalsFilterSettings = new FilterSettings();
            principalsFilterSettings.Properties.DisableAllFilterSelectionMode = true;
            registerFilter(BuiltinFilters.PrincipalsFilter, principalsFilterSettings);
            registerFilter(BuiltinFilters.ActivitySitesFilter);
            registerFilter(BuiltinFilters.PublicTeamsAccessFilter);
        }

        #endregion Constructors

        #region Protected

        protected override async Task<FlatTreeListData> loadDataInternal()
        {
            // throttlingState is not acted on here; it is passed to markAsThrottled after the site
            // checks, so an early empty return never marks the report as throttled.
            var principalIds = _currentFilters.GetThrottledFilterValue<int>(BuiltinFilters.PrincipalsFilter, out var throttlingState).ToList();

            var siteIds = _currentFilters.GetFilterValue<int>(BuiltinFilters.SiteCollectionsFilter);
            // FirstOrDefault yields 0 when no tenant is selected, and that 0 is passed to every
            // repository call below.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var siteStates = _currentFilters.GetFilterValue<SiteTypeEnum>(BuiltinFilters.ActivitySitesFilter).ToList();
            // Defaults to false when the filter has no value.
            var showPublicTeamsAccess = _currentFilters.GetFilterValue<bool>(BuiltinFilters.PublicTeamsAccessFilter).FirstOrDefault();

            // Widens the selected site types. For example, [ClassicTeam, TeamConnectedSite]
            // becomes [ClassicTeam, TeamConnectedSite, RootClassicTeam, OneNotePublicTeamsSite,
            // OneNoteStandardTeamsSite].
            if (siteStates.Contains(SiteTypeEnum.ClassicTeam)) { siteStates.Add(SiteTypeEnum.RootClassicTeam); }
            if (siteStates.Contains(SiteTypeEnum.TeamConnectedSite))
            {
                siteStates.Add(SiteTypeEnum.OneNotePublicTeamsSite);
                siteStates.Add(SiteTypeEnum.OneNoteStandardTeamsSite);
            }

            // Loads only the chosen site collections when any are selected, otherwise every site
            // of the allowed types in the tenant.
            var siteInfoCollection = siteIds.HasItemSelected
                ? await _sitesRepository.GetBasicSiteInfosAsync(tenantId, _cancellationToken, siteIds, siteStates)
                : await _sitesRepository.GetAllBasicSiteInfosAsync(tenantId, _cancellationToken, siteStates);

            // Keeps only active sites that have a SharePoint object ID, keyed by database ID;
            // ToDictionary throws if two infos share a DatabaseId.
            var siteInfos = siteInfoCollection.Where(s => s.SharePointObjectID.HasValue).Where(s => s.State == SiteStateEnum.Active)
                .ToDictionary(s => s.DatabaseId);
            var siteAccesses = _securityContext.GetSitePermissions(tenantId);
            // With global read access every loaded site counts. Otherwise the caller's permitted
            // IDs are used as they are, and these may include sites missing from siteInfos.
            var globalViewSites = siteAccesses.HasGlobalReadAccess
                ? new HashSet<int>(siteInfos.Select(site => site.Key))
                : siteAccesses.DatabaseIdsWithPermissions;
            // A valid site selection is intersected with the visible set. For example, visible
            // {1,2,3} and selected {2,5} gives [2].
            var selectedSiteIds = (siteIds.HasValidSelection ? globalViewSites.Intersect(siteIds) : globalViewSites).ToList();
            // Returns an empty result when no visible site remains, before any principal or
            // permission query is made.
            if (!selectedSiteIds.Any())
            {
                return new UserAccessSharePointObjectViewModel();
            }

            markAsThrottled(throttlingState);
            var allPrincipals = (await _principalRepository.GetAllPrincipals(tenantId, principalIds.ToList(), _cancellationToken)).ToList();
            var userNodeList = new List<FlatTreeListData>();
            // Started but not awaited yet, so it runs alongside the assignment query; its result
            // is only read after Task.WhenAll.
            var siteAdminsMapTask = _sitesRepository.CheckIfUsersAreAdministrators(tenantId, selectedSiteIds, principalIds, _cancellationToken);
            var userPermissionAssignmentsMap = await _principalRepository
                .GetUserPermissionAssignments(tenantId, new FilterValue<int>(selectedSiteIds), principalIds.ToList(), _cancellationToken, showPublicTeamsAccess: showPublicTeamsAccess);

            // Only sites where the chosen principals actually hold assignments are sent to the
            // object-mapping query.
            var siteIdsBasedOnAssignments = new HashSet<int>(userPermissionAssignmentsMap.Values.SelectMany(assMap => assMap.Select(a => a.SiteCollectionID)));
            var sharePointObjectsMappingsTask = _sharePointObjectsRepository.GetOnlyUniqueItemsMappedStructureAsync(tenantId, siteIdsBasedOnAssignments.ToList(), ContentLevelDisplayEnum.Item, _cancellationToken);
            var specialGroupsTask = _principalRepository.GetSpecialSecurityGroups(tenantId, _cancellationToken);
            // Collects distinct IDs of group-like principals (security groups, SharePoint groups
            // and both sharing link kinds) that appear in any assignment. This deferred query is
            // evaluated again by each ToArray call below.
            var groupIds = userPermissionAssignmentsMap.SelectMany(x => x.Value.Where(y => y.PrincipalTypeID == (int)PrincipalTypeEnum.Group
                                                                      || y.PrincipalTypeID == (int)PrincipalTypeEnum.SharingLink
                                                                      || y.PrincipalTypeID == (int)PrincipalTypeEnum.OrgWideSharingLink
                                                                      || y.PrincipalTypeID == (int)PrincipalTypeEnum.SharePointGroup).Select(y => y.PrincipalID)).Distinct();

            var allTaskUnifiedGroupList = await _unifiedGroupsRepository.GetUnifiedGroupByConnectedSiteIdAsync(selectedSiteIds);
            // Rebuilt on every load. It maps each unified group's members or owners principal ID
            // to the group ID; Dictionary.Add throws if a principal ID occurs twice.
            _groupIdByPrincipalIdMap = new Dictionary<int, int>();
            allTaskUnifiedGroupList.ForEach(x =>
            {
                if (x.MembersPrincipalID.HasValue)
                {
                    _groupIdByPrincipalIdMap.Add(x.MembersPrincipalID.Value, x.ID);
                }
                if (x.OwnersPrincipalID.HasValue)
                {
                    _groupIdByPrincipalIdMap.Add(x.OwnersPrincipalID.Value, x.ID);
                }

            });

            // The owner and member flattening queries receive the same group and principal IDs and
            // run concurrently.
            var groupPermissionOwnerAssignmentsTask = _reportRepository.GetFlattenedGroupOwnersBasicInfo(tenantId, groupIds.ToArray(), principalIds.ToArray(),
                false, _cancellationToken, (int)UnifiedGroupMemberTypeEnum.Owner);

            var groupPermissionMemberAssignmentsTask = _reportRepository.GetFlattenedGroupMembersBasicInfo(tenantId, groupIds.ToArray(), principalIds.ToArray(),
                false, _cancellationToken, (int)UnifiedGroupMemberTypeEnum.Owner);

            var orderedPermissionLvlSPIDsTask = _sharePointObjectsRepository.GetOrderedSharePointSiteRoleIds(tenantId, _cancellationToken);
            // Every pending task is awaited here, so the .Result reads that follow do not block.
            await Task.WhenAll(sharePointObjectsMappingsTask, siteAdminsMapTask, groupPermissionOwnerAssignmentsTask,
               groupPermissionMemberAssignmentsTask, orderedPermissionLvlSPIDsTask, specialGroupsTask);
            var allSiteAdminsMap = siteAdminsMapTask.Result;
            var allSharePointObjectsListMappings = sharePointObjectsMappingsTask.Result;
            // Lookups return an empty sequence for a principal with no rows, so users without
            // group access need no special case.
            var allGroupPermissionOwnerAssignmentsList = groupPermissionOwnerAssignmentsTask.Result.ToLookup(x => x.PrincipalID);
            var allGroupPermissionMemberAssignmentsList = groupPermissionMemberAssignmentsTask.Result.ToLookup(x => x.PrincipalID);
            // ToDictionary throws if the special groups contain a duplicate PrincipalId.
            var spSpecialGroups = specialGroupsTask.Result.ToDictionary(x => x.PrincipalId, x => x);
            var orderedPermissionLvlSPIDs = orderedPermissionLvlSPIDsTask.Result.ToList();
            foreach (var user in allPrincipals.OrderBy(x => x.DisplayName))
            {
                var userNode = new UserAccessPrincipalViewModel
                {
                    Name = user.DisplayName,
                    Username = user.Name,
                    DatabaseId = user.PrincipalID,
                    EntityType = EntityTypeEnum.Principal,
                    IsExternalUser = user.ExternalUser,
                    PrincipalType = user.PrincipalType,
                    SignInEnabled = user.AccountEnabled,
                    IsDeleted = user.IsDeleted,
                };

                var userPermissionAssignments = userPermissionAssignmentsMap[user.PrincipalID];
                // Only an explicit false removes access: for a disabled account, assignments
                // gained through company-wide edit or view sharing links are dropped.
                if (user.AccountEnabled == false)
                {
                    Func<UserPermissionAssignment, bool> isCompanyWideSharingLinkAssignmentFunc = (UserPermissionAssignment assignment) =>
                        assignment.GroupSharingLinkKindID != null &&
                        (
                            assignment.GroupSharingLinkKindID == (int)SharingLinkKindEnum.CompanyEdit ||
                            assignment.GroupSharingLinkKindID == (int)SharingLinkKindEnum.CompanyView
                        );

                    userPermissionAssignments = userPermissionAssignments
                        .Where(x => isCompanyWideSharingLinkAssignmentFunc(x) == false)
                        .ToList();
                }

                var permissionAssignmentSiteIds =
                    new HashSet<int>(userPermissionAssignments.Select(ass => ass.SiteCollectionID));
                // Owner chains are grouped by the root group they lead to.
                var groupsOwnedThroughThisUserAccess = filterGroupPermissionsAndFillDetails(allGroupPermissionOwnerAssignmentsList, user.PrincipalID)
                    .ToLookup(x => x.RootParentID);
                // For membership, DistinctBy keeps only the first chain for each root group.
                var groupsMemberedThroughThisUserAccess = filterGroupPermissionsAndFillDetails(allGroupPermissionMemberAssignmentsList, user.PrincipalID)
                    .DistinctBy(p => p.RootParentID)
                    .ToLookup(x => x.RootParentID);
                var viewModel = buildUsersSpObjectTreeAsync(userNode, userPermissionAssignments,
                permissionAssignmentSiteIds, allSharePointObjectsListMappings, siteInfos, groupsOwnedThroughThisUserAccess, groupsMemberedThroughThisUserAccess, orderedPermissionLvlSPIDs, spSpecialGroups);
                viewModel = appendAdminDataToPermissionNodes(userNode, selectedSiteIds, viewModel, allSiteAdminsMap, siteInfos);

                // An empty string marks a user with permission children; otherwise the node reads
                // "No Permissions".
                userNode.PermissionRoles = viewModel.Children.Count > 0 ? "" : "No Permissions";
                userNode.Children.AddRange(viewModel.Children);
                userNodeList.Add(userNode);
                // The user's assignment entry is removed once it has been turned into nodes.
                userPermissionAssignmentsMap.Remove(user.PrincipalID);
            }

            // All user nodes go under one root node.
            var result = new FlatTreeListData();
            result.Children.AddRange(userNodeList);
            return result;
        }

        /// <summary>
        /// Sets DetailsComplex on each of the principal's rows in place, so the lookup's own
        /// objects carry the details afterwards. A row whose direct parent is the root gets a
        /// single entry for that parent; deeper rows get the chain built by
        /// groupPermissionRecursion.
        /// </summary>
        private List<GroupPermissionAssignments> filterGroupPermissionsAndFillDetails(ILookup<int, GroupPermissionAssignments> gmpas, int principalID)
        {
            var result = new List<GroupPermissionAssignments>();
            foreach (var node in gmpas[principalID])
            {
                if (node.ParentID == node.RootParentID)
                {
                    node.DetailsComplex = new List<GroupPermissionAssignmentsDetails> {
                        new GroupPermissionAssignmentsDetails
                        {
                            PrincipalID = node.ParentID,
                            PrincipalTypeID = node.ParentPrincipalTypeID,
                            Name = node.Name
                        }
                    };
                    result.Add(node);
                }
                else
                {
                    node.DetailsComplex = groupPermissionRecursion(gmpas, node);
                    result.Add(node);
                }
            }
            return result;
        }

        /// <summary>
        /// Walks upward from a row to its root group, returning the chain ordered from root down to
        /// the row's direct parent. Each step finds the row whose PrincipalID is the current
        /// ParentID under the same RootParentID. For example, with rows X(parent A, root R),
        /// A(parent R, root R) and R(principal R, root R), starting at X gives [R, A]. userIds
        /// records visited principals, so a cycle ends with an empty list.
        /// </summary>
        private List<GroupPermissionAssignmentsDetails> groupPermissionRecursion(ILookup<int, GroupPermissionAssignments> gmpas, GroupPermissionAssignments node, HashSet<int> userIds = null)
        {
            if (userIds == null)
            {
                userIds = new HashSet<int>();
            }
            if (userIds.Contains(node.ParentID))
            {
                return new List<GroupPermissionAssignmentsDetails>();
            }
            // The lookup indexer gives an empty sequence for an unknown key, so a missing parent
            // yields null and an empty chain.
            var parentNode = gmpas[node.ParentID]?.FirstOrDefault(x => x.RootParentID == node.RootParentID);
            if (parentNode == null)
            {
                return new List<GroupPermissionAssignmentsDetails>();
            }
            var result = new GroupPermissionAssignmentsDetails
            {
                PrincipalID = parentNode.PrincipalID,
                PrincipalTypeID = parentNode.PrincipalTypeID,
                Name = parentNode.Name
            };
            // The chain stops when the parent row is the root itself.
            if (parentNode.PrincipalID == parentNode.RootParentID)
            {
                return new List<GroupPermissionAssignmentsDetails> { result };
            }

            // The current principal is marked visited before recursing, and the nearer parent is
            // appended after the deeper results to keep the root first.
            userIds.Add(node.PrincipalID);
            var returnList = groupPermissionRecursion(gmpas, parentNode, userIds);
            returnList.Add(result);
            return returnList;
        }

        protected override List<ColumnDefinition> generateReportColumnDefinitions(Type dataType = null)
        {
            // Export columns default to those of UserAccessExportViewModel when no type is given.
            return base.generateReportColumnDefinitions(dataType ?? typeof(UserAccessExportViewModel));
        }
        #endregion Protected
    }
}
