/*
 * Builds the inventory dashboard card for a single tenant. It takes the tenant id from the tenant
 * filter and loads that tenant's sites, limited by the current user's site permissions, together
 * with the tenant record; both loads run at the same time. One pass over the sites then fills a
 * per-site-type bucket plus a few tenant-wide counters on one view model. After the loop, total
 * tenant storage, the anonymous link count and the orphaned resource count are fetched one after
 * another and set on the same model.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Cleanup;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.CustomModels.Dashboard;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Business.Enums;

namespace MivaVex.SecurityManager.Reports.Dashboard
{
    /// <summary>
    /// The descriptor ties this class to the DashboardInventory report type.
    /// </summary>
    [ReportDescriptor(ReportTypeEnum.DashboardInventory, "Dashboard Inventory Report")]
    public class DashboardInventory : ReportBase<DashboardInventoryViewModel, DashboardInventoryViewModel>
    {
        private readonly ISitesRepository _sitesRepository;
        private readonly ITenantService _tenantService;
        private readonly IMapper _mapper;
        private readonly IReportRepository _reportRepository;
        /// <summary>
        /// Supplies the inactive-content day count, which is used as a grace period after the
        /// tenant's first installation.
        /// </summary>
        private readonly IGlobalOptionsService _globalOptionsService;
        public DashboardInventory(ITenantRepository tenantRepository, ISitesRepository sitesRepository, ITenantService tenantService, 
            IMapper mapper, IReportRepository reportRepository, IGlobalOptionsService globalOptionsService) : base(tenantRepository)
        {
            _sitesRepository = sitesRepository;
            _tenantService = tenantService;
            _mapper = mapper;
            _reportRepository = reportRepository;
            this._globalOptionsService = globalOptionsService;
            ReportSettings.ControlType = ReportControlTypeEnum.DashboardCard;
        }

        protected override async Task<DashboardInventoryViewModel> loadDataInternal()
        {
            // FirstOrDefault returns 0 when the tenant filter holds no value, so every later query
            // then runs with tenant id 0.
            var tenantDatabaseId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var currentUserSitePermissions = _securityContext.GetSitePermissions(tenantDatabaseId);
            var currentUserGroupPermissions = _securityContext.GetGroupPermissions(tenantDatabaseId);
            // The task is started but not awaited, so the site load and the tenant lookup below
            // run at the same time.
            var siteDetailsTask =
                _sitesRepository.GetAllSiteInfosAsync(tenantDatabaseId, currentUserSitePermissions, _cancellationToken);
            var tenantInfoTask = _tenantService.GetTenantByDatabaseId(tenantDatabaseId);

            // Once WhenAll completes, reading Result no longer blocks; a failure in either task
            // ends this method.
            await Task.WhenAll(siteDetailsTask, tenantInfoTask);

            var siteDetails = siteDetailsTask.Result;
            var tenantFirstInstalledDate = tenantInfoTask.Result.FirstInstallationDate;
            var graceDaysBeforeOrphanStatus = await _globalOptionsService.GetOption_Integer(
                OptionIDEnum.InactiveContentDays);

            // A missing installation date becomes DateTime.MinValue, which puts the threshold far
            // in the past and turns the inactive count on. Example: a tenant installed 10 days ago
            // with a 90-day option gets a threshold 80 days ahead, so InactiveResourcesCount stays
            // 0.
            var orphanThresholdDate = tenantFirstInstalledDate.GetValueOrDefault().AddDays(graceDaysBeforeOrphanStatus);
            var now = DateTime.Now;
            var dashboardInventory = new DashboardInventoryViewModel();
            foreach (var siteDetail in siteDetails)
            {
                // A null bucket means the site type is not tracked, so the site is skipped
                // entirely, including its sharing counters.
                var detailsInfo = dashboardInventory.GetResourceInfoForSiteType(siteDetail.SiteType);

                if (detailsInfo == null)
                {
                    continue;
                }

                // Deleted or archived sites add only recycle-bin storage, and not for OneDrive.
                // They never add to TotalCount, new-site or sharing counts.
                if (siteDetail.State.IsDeletedOrArchived())
                {
                    if (siteDetail.State.HasFlag(SiteStateEnum.RecycleBin) && siteDetail.SiteType != SiteTypeEnum.OneDrive)
                    {
                        detailsInfo.StorageUsedInMB += siteDetail.StorageUsedMB ?? 0;
                    }                    
                    continue;
                }

                // The mapped model is used here only to read the site's ActivityType.
                var siteOverview = _mapper.Map<SiteInfo, SiteOverviewGridViewModel>(siteDetail);

                // OneDrive sites still count toward totals, new sites and sharing, but they are
                // left out of storage and inactivity.
                if (siteDetail.SiteType != SiteTypeEnum.OneDrive)
                {
                    detailsInfo.StorageUsedInMB += siteDetail.StorageUsedMB ?? 0;

                    // Both conditions must hold: the tenant is past its grace period and the site
                    // is marked Inactive.
                    if (orphanThresholdDate < now && siteOverview.ActivityType == ActivityTypeEnum.Inactive)
                    {
                        dashboardInventory.InactiveResourcesCount++;
                    }
                }
                
                detailsInfo.TotalCount++;
                handleNewSites(siteDetail, detailsInfo);
                handleExternalSharing(siteDetail, dashboardInventory);
            }

            // Total storage comes from the tenant service and is not the sum of the per-type
            // StorageUsedInMB values, so the two can differ.
            dashboardInventory.TotalStorageInMB = await _tenantService.EnsureTotalTenantStorageMB(tenantDatabaseId);
            dashboardInventory.AnonymousLinkCount = await getAnonymousLinksCount(tenantDatabaseId, siteDetails, currentUserSitePermissions.HasGlobalReadAccess);
            dashboardInventory.OrphanedResourcesCount = await getOrphanedResourcesCount(tenantDatabaseId, currentUserSitePermissions, currentUserGroupPermissions);

            return dashboardInventory;

        }

        /// <summary>
        /// With global read access the whole tenant is counted. Otherwise the count is limited to
        /// the ids in siteDetails. That list is the unfiltered site list, so it also includes
        /// deleted, archived and untracked-type sites.
        /// </summary>
        private async Task<int> getAnonymousLinksCount(int tenantDatabaseId, IEnumerable<SiteInfo> siteDetails, bool hasGlobalReadAccess)
        {
            if (hasGlobalReadAccess)
            {
                return await _reportRepository.GetNumberOfAnonymousLinksOnTenant(tenantDatabaseId, _cancellationToken);
            }

            return await _reportRepository.GetNumberOfAnonymousLinksOnSitesAsync(tenantDatabaseId,
                siteDetails.Select(x => x.DatabaseId).ToList(), _cancellationToken);
        }

        /// <summary>
        /// A dashboard card has no grid columns, so an empty list is returned.
        /// </summary>
        protected override List<ColumnDefinition> generateReportColumnDefinitions(Type dataType = null)
        {
            return new List<ColumnDefinition>();
        }

        /// <summary>
        /// A site counts as new when it was created within the last 30 days of UTC time. A missing
        /// TimeCreated becomes MinValue and is never new. A site created 29 days ago counts; one
        /// created exactly 30 days ago does not.
        /// </summary>
        private void handleNewSites(SiteInfo siteDetail, DashboardInventoryResourceInfo detailsInfo)
        {
            DateTime creationTime = siteDetail.TimeCreated.GetValueOrDefault(DateTime.MinValue);

            if (creationTime <= DateTime.UtcNow.AddDays(-30)) //last 30 days
            {
                return;
            }

            detailsInfo.NewCount++;
            detailsInfo.AddNewSiteToTrend(creationTime);
        }

        /// <summary>
        /// Sites with no sharing capability value are ignored. The two checks are independent, so
        /// one site can add to both counters.
        /// </summary>
        private void handleExternalSharing(SiteInfo siteDetail, DashboardInventoryViewModel viewModel)
        {
            if (!siteDetail.ExternalSharingCapability.HasValue)
            {
                return;
            }

            int externalUsersCountData;

            if (siteDetail.ExternalSharingCapability ==
                ExternalSharingCapabilityEnum.AnonymousUserSharingAndExternalGuestSharing)
            {
                viewModel.SitesWithAnonymousSharingEnabledCount++;
            }

            // A null ExternalUsersCount is read as 0. A site with sharing enabled but no external
            // users is therefore not counted.
            if (siteDetail.ExternalSharingCapability != ExternalSharingCapabilityEnum.DisabledSharing &&
                     (externalUsersCountData = siteDetail.ExternalUsersCount ?? 0) > 0)
            {
                viewModel.SitesWithExternalSharingEnabledCount++;
            }
        }

        /// <summary>
        /// Orphaned groups and orphaned sites are loaded at the same time. Each list is reduced to
        /// distinct ids, so several rows for one group or site count once; for example, 3 rows for
        /// one group plus 2 distinct sites gives 3. Any failure is logged and the result is 0, so
        /// the card still loads.
        /// </summary>
        private async Task<int> getOrphanedResourcesCount(int tenantId, PointUserSitePermissions currentUserSitePermissions, 
            PointUserGroupPermissions currentUserGroupPermissions)
        {
            try
            {
                var orphanedGroupsDisabledUsersTask =
                    _reportRepository.GetOrphanedGroups(tenantId, currentUserGroupPermissions, _cancellationToken);
                var orphanedSitesTask =
                    _reportRepository.GetOrphanedSites(tenantId, currentUserSitePermissions, _cancellationToken);

                await Task.WhenAll(orphanedGroupsDisabledUsersTask, orphanedSitesTask);

                int orphanedGroupsCount =
                    orphanedGroupsDisabledUsersTask.Result.Select(x => x.GroupID).Distinct().Count();
                int orphanedSitesCount = orphanedSitesTask.Result.Select(x => x.SiteId).Distinct().Count();

                var orphanedResourcesCount = orphanedGroupsCount + orphanedSitesCount;

                return orphanedResourcesCount;
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex,
                    $"Error occurred while getting the count of orphaned resources!"); //log and proceed
            }

            return 0;
        }
    }
}
