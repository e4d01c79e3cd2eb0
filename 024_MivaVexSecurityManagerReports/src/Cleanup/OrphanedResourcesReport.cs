/*
 * Builds one grid that lists a tenant's orphaned groups and orphaned sites together. Both lookups
 * start in parallel, and each returns rows that repeat a resource once per blocked admin. Each
 * lookup collapses these into one grid row per resource, with a sorted admin list and actions. The
 * site branch also fills in a member count from the sites repository. The two lists are then
 * joined and sorted by name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Cleanup;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.Cleanup
{
    [ReportSecurity(PointRBSBasePermissionsEnum.Admin)]
    [ReportDescriptor(ReportTypeEnum.OrphanedResources, "Orphaned Resources", "$Resources:Business,Reports.ReportDescription.OrphanedResources", new [] { ReportTagEnum.Directories, ReportTagEnum.Security }, SelectionType = Business.Enums.GridSelectionTypeEnum.Multi, AutoGenerateReportInWizard = true)]
    public class OrphanedResourcesReport : ReportBase<OrphanedResourcesGridViewModel, IEnumerable<OrphanedResourcesGridViewModel>>
    {
        private readonly IReportRepository _reportRepository;
        private readonly ISitesRepository _sitesRepository;
        private readonly IMapper _mapper;

        public OrphanedResourcesReport(ITenantRepository tenantRepository, IReportRepository reportRepository, ISitesRepository sitesRepository, IMapper mapper) : base(tenantRepository)
        {
            _reportRepository = reportRepository;
            _sitesRepository = sitesRepository;
            _mapper = mapper;
            ReportSettings.ControlType = ReportControlTypeEnum.Grid;
        }

        protected override async Task<IEnumerable<OrphanedResourcesGridViewModel>> loadDataInternal()
        {
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            // Both tasks are started before awaiting so the group and site queries overlap; after
            // WhenAll, reading Result does not block.
            var getOrphanedGroupsResultTask = getOrphanedGroups(tenantId);
            var getOrphanedSitesResultTask = getOrphanedSites(tenantId);

            await Task.WhenAll(getOrphanedGroupsResultTask, getOrphanedSitesResultTask);
            // Groups and sites share one ordering by Name, so the two kinds interleave in the grid
            // rather than appearing as separate blocks.
            return getOrphanedGroupsResultTask.Result.Concat(getOrphanedSitesResultTask.Result).OrderBy(x => x.Name);
        }

        private async Task<IEnumerable<OrphanedResourcesGridViewModel>> getOrphanedGroups(int tenantId)
        {
            var groupPermissions = _securityContext.GetGroupPermissions(tenantId);
            var groups = await _reportRepository.GetOrphanedGroups(tenantId, groupPermissions, _cancellationToken);
            var orphanedGroupResults = new List<OrphanedResourcesGridViewModel>();
            // The repository returns one row per group and admin pair; grouping by GroupID folds
            // them, e.g. three rows for group 5 become one grid row whose admins come from those
            // three rows.
            foreach (var groupGroup in groups.GroupBy(x => x.GroupID))
            {
                // Only the first row of each bucket is mapped into the grid row itself; the other
                // rows contribute admins only.
                var group = groupGroup.First();
                var orphanedGroup = _mapper.Map<OrphanedGroupData, OrphanedResourcesGridViewModel>(group);
                orphanedGroup.Actions = ActionsHelper.GetActions(orphanedGroup, ReportTypeEnum.OrphanedResources);

                foreach (var blockedAdmin in groupGroup.OrderBy(a => a.PrincipalDisplayName))
                {
                    // Rows without a PrincipalID still yield the resource row but add no admin, so
                    // a group can appear with an empty BlockedAdmins list.
                    if (blockedAdmin.PrincipalID != null)
                    {
                        orphanedGroup.BlockedAdmins.Add(_mapper.Map<OrphanedGroupData, Business.Models.GridViewModels.UserViewModels.UserBasicViewModel>(blockedAdmin));
                    }
                }

                orphanedGroupResults.Add(orphanedGroup);
            }

            return orphanedGroupResults;
        }

        private async Task<IEnumerable<OrphanedResourcesGridViewModel>> getOrphanedSites(int tenantId)
        {
            var sitePermissions = _securityContext.GetSitePermissions(tenantId);
            var sites = await _reportRepository.GetOrphanedSites(tenantId, sitePermissions, _cancellationToken);
            // Materialized with ToList because it is enumerated twice, once for the ids and once
            // to build the rows.
            var blockedAdminsGroupedPerSite = sites.GroupBy(x => x.SiteId).ToList();
            var siteIds = blockedAdminsGroupedPerSite.Select(x => x.Key).ToList();

            // With no orphaned sites the member-count query is skipped entirely and an empty list
            // is returned.
            if (!siteIds.Any())
            {
                return new List<OrphanedResourcesGridViewModel>();
            }

            // Keyed by SiteId; ToDictionary throws if the counts contain the same SiteId twice.
            var siteMemberCounts = (await _sitesRepository.GetSiteMemberCounts(tenantId, siteIds, _cancellationToken)).ToDictionary(x => x.SiteId);

            var orphanedSiteResults = new List<OrphanedResourcesGridViewModel>();
            foreach (var siteGroup in blockedAdminsGroupedPerSite)
            {
                var site = siteGroup.First();
                var orphanedSite = _mapper.Map<OrphanedSiteData, OrphanedResourcesGridViewModel>(site);
                orphanedSite.Actions = ActionsHelper.GetActions(orphanedSite, ReportTypeEnum.OrphanedResources);
                // Looked up by the mapped DatabaseId; a site missing from the counts shows 0 users
                // instead of failing.
                orphanedSite.Users = siteMemberCounts.TryGetValue(orphanedSite.DatabaseId, out var memberCount) ? memberCount.MemberCount : 0;

                // Admins are added in PrincipalDisplayName order and, as for groups, rows with a
                // null PrincipalID are skipped.
                foreach (var blockedAdmin in siteGroup.OrderBy(a => a.PrincipalDisplayName))
                {
                    if (blockedAdmin.PrincipalID != null)
                    {
                        orphanedSite.BlockedAdmins.Add(_mapper.Map<Business.Models.GridViewModels.UserViewModels.UserBasicViewModel>(blockedAdmin));
                    }
                }

                orphanedSiteResults.Add(orphanedSite);
            }

            return orphanedSiteResults;
        }
    }
}
