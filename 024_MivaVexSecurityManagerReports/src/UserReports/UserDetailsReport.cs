/*
 * Builds a user-access tree with one node for each selected principal, listing the SharePoint
 * objects where that principal holds permissions or is a site administrator, limited to active
 * sites the caller may see. loadOldUserAccessReportData gathers sites, principals, permission
 * assignments, administrator flags and object mappings, then assembles each principal node through
 * the base-class helpers. loadDataInternal returns only the first principal node of that tree, or
 * an empty grouped view model when there is none. Exports use the column layout of the grouped
 * export view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.UserReports
{
    [ReportDescriptor(ReportTypeEnum.PrincipalAccess, "User Access", "", new[] { ReportTagEnum.Permissions })]
    public class UserDetailsReport : PrincipalAccessReportBase<FlatTreeListData, FlatTreeListData>
    {
        public UserDetailsReport(ITenantRepository tenantRepository, ISitesRepository sitesRepository, IPrincipalRepository principalRepository, ISharePointObjectsRepository sharePointObjectsRepository, IMapper mapper)
            : base(tenantRepository, sitesRepository, principalRepository, sharePointObjectsRepository, mapper)
        {
            var principalsFilterSettings = new FilterSettings();
            // Turning off the select-all mode keeps the principals filter to explicitly chosen
            // users.
            principalsFilterSettings.Properties.DisableAllFilterSelectionMode = true;
            this.registerFilter(Business.Filters.BuiltinFilters.PrincipalsFilter, principalsFilterSettings);
        }

        protected override async Task<FlatTreeListData> loadDataInternal()
        {
            var data = await loadOldUserAccessReportData();

            // Only the first child is kept; with several principals this is the first by display
            // name, then login name, as ordered in the loop below.
            var principalNode = data.Children?.FirstOrDefault() as UserAccessPrincipalViewModel;
            if (principalNode != null)
            {
                return principalNode;
            }

            return new GroupedAssignemntUserAccessSharePointObjectViewModel();
        }

        private async Task<FlatTreeListData> loadOldUserAccessReportData()
        {
            // Throttling may cut down the principal ids; the throttling state is recorded through
            // markAsThrottled only after the site check passes.
            var principalIds = _currentFilters.GetThrottledFilterValue<int>(Business.Filters.BuiltinFilters.PrincipalsFilter, out var throttlingState, true).ToList();
            var siteIds = _currentFilters.GetFilterValue<int>(Business.Filters.BuiltinFilters.SiteCollectionsFilter);
            var tenantId = _currentFilters.GetFilterValue<int>(Business.Filters.BuiltinFilters.TenantsFilter).FirstOrDefault();
            var showPublicTeamsAccess = _currentFilters.GetFilterValue<bool>(Business.Filters.BuiltinFilters.PublicTeamsAccessFilter).FirstOrDefault();

            // With an explicit site selection only those sites are loaded; otherwise every site in
            // the tenant is loaded.
            var sites = siteIds.HasItemSelected ? await _sitesRepository.GetBasicSiteInfosAsync(tenantId, _cancellationToken, siteIds) : await _sitesRepository.GetAllBasicSiteInfosAsync(tenantId, _cancellationToken);
            // Keeps only active sites that have a SharePoint object id, keyed by database id, for
            // lookups during tree building.
            var siteInfos = sites.Where(s => s.SharePointObjectID != null && s.State == SiteStateEnum.Active).ToDictionary(s => s.DatabaseId); //site database ids
            var allUserSitePermissions = _securityContext.GetSitePermissions(tenantId); //getting sites where user has any rights
            // With global read access every loaded active site is eligible; otherwise only the
            // site database ids the caller has permissions on.
            var sitesWithPermissions = allUserSitePermissions.HasGlobalReadAccess ? new HashSet<int>((siteInfos.Select(site => site.Key))) : allUserSitePermissions.DatabaseIdsWithPermissions; //user site ids

            // Without a valid site selection all eligible sites are used; with one, only its
            // overlap with them. Example: eligible {1,2,3} and selection {2,5} leave {2}.
            var selectedSiteIds = (!siteIds.HasValidSelection ? sitesWithPermissions : sitesWithPermissions.Intersect(siteIds)).ToList();

            // With no sites to inspect, an empty result is returned before throttling is flagged.
            if (!selectedSiteIds.Any())
            {
                return new GroupedAssignemntUserAccessSharePointObjectViewModel();
            }

            markAsThrottled(throttlingState);

            var allPrincipals = (await _principalRepository.GetAllPrincipals(tenantId, principalIds.ToList(), _cancellationToken)).ToList();
            var userNodeList = new List<FlatTreeListData>();
            // Not awaited here, so the administrator check runs while permission assignments and
            // object mappings load; both tasks are joined at Task.WhenAll.
            var siteAdminsMapTask = _sitesRepository.CheckIfUsersAreAdministrators(tenantId, selectedSiteIds, principalIds, _cancellationToken);
            var userPermissionAssignmentsMap = await _principalRepository.GetUserPermissionAssignments(tenantId, new FilterValue<int>(selectedSiteIds), principalIds.ToList(), _cancellationToken, showPublicTeamsAccess: showPublicTeamsAccess);
            // Gathers every SiteCollectionID referenced by any user's assignments, so the object
            // structure is fetched once for all users.
            var sharePointObjectIds = new HashSet<int>(userPermissionAssignmentsMap.Values.SelectMany(assMap => assMap.Select(a => a.SiteCollectionID)));

            var sharePointObjectsMappingsTask =
                _sharePointObjectsRepository.GetOnlyUniqueItemsMappedStructureAsync(tenantId, sharePointObjectIds.ToList(), ContentLevelDisplayEnum.Sites, _cancellationToken);

            await Task.WhenAll(sharePointObjectsMappingsTask, siteAdminsMapTask);

            var siteAdminsResult = siteAdminsMapTask.Result;
            var sharePointObjectsMappings = sharePointObjectsMappingsTask.Result;

            // Sorting by display name, then login name fixes the node order and decides which
            // principal loadDataInternal returns.
            foreach (var principal in allPrincipals.OrderBy(x => x.DisplayName).ThenBy(x => x.Name))
            {
                var principalVM = new UserAccessPrincipalViewModel
                {
                    Name = principal.DisplayName,
                    Username = principal.Name,
                    DatabaseId = principal.PrincipalID,
                    EntityType = EntityTypeEnum.User,
                    IsExternalUser = principal.ExternalUser,
                    PrincipalType = principal.PrincipalType,
                    SignInEnabled = principal.AccountEnabled,
                    IsDeleted = principal.IsDeleted
                };

                // The indexer expects the assignment map to hold an entry for each principal
                // returned above.
                var permissionAssignmnetsForUser = userPermissionAssignmentsMap[principal.PrincipalID];
                var sharePointObjectIdsForUser = new HashSet<int>(permissionAssignmnetsForUser.Select(ass => ass.SiteCollectionID));
                // This tree comes from the user's own assignments; administrator nodes for the
                // selected sites are merged in on the next line.
                var spObjectsNode = buildUsersSpObjectTreeAsync(principalVM, permissionAssignmnetsForUser, sharePointObjectIdsForUser, sharePointObjectsMappings, siteInfos);
                spObjectsNode = appendAdminDataToPermissionNodes(principalVM, selectedSiteIds, spObjectsNode, siteAdminsResult, siteInfos);
                // The value is an empty string when any permission or administrator node exists,
                // otherwise the "No Permissions" marker.
                principalVM.PermissionRoles = spObjectsNode.Children.Count > 0 ? "" : "No Permissions";

                principalVM.Children.AddRange(spObjectsNode.Children);
                userNodeList.Add(principalVM);

                userPermissionAssignmentsMap.Remove(principal.PrincipalID);
            }
            var vm = new FlatTreeListData();
            vm.Children.AddRange(userNodeList);

            return vm;
        }

        protected override List<ColumnDefinition> generateReportColumnDefinitions(Type dataType = null)
        {
            // The passed type is ignored; columns always come from the grouped export view model.
            return base.generateReportColumnDefinitions(typeof(GroupedAssignemntUserAccessExportViewModel));
        }
    }
}
