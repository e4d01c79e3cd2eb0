/*
 * Builds the detail view for one inactive-content task on one site collection. loadDataInternal
 * reads the site, tenant and task IDs from the current filters and returns null when the site or
 * task is unset. Otherwise it starts several lookups side by side: user stats, owners, extra task
 * data, cached tenant settings, linked group data and the site's file count. Their results go to
 * createViewModel, which adds a global option and builds two count tiles plus the site, group and
 * task fields. getSiteAdminsOrOwners and getGroupData are helper lookups started from
 * loadDataInternal.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Exceptions.Generic;
using MivaVex.SecurityManager.Base.Helpers.Union;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Models.CustomModels;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.PermissionsSummaryReports;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Base.BaseModels;
using MivaVex.SecurityManager.Base.Enums.LifecycleManagement.InactiveContent;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Filters;
using MivaVex.SecurityManager.Base.Model.BaseModels;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.Settings;
using MivaVex.SecurityManager.Base.DTO.Settings.InactiveContent;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Utilities.Extensions;
using LogLevel = MivaVex.SecurityManager.Base.Enums.LogLevel;

namespace MivaVex.SecurityManager.Reports.LifecycleManagement.InactiveContent
{
    [ReportDescriptor(ReportTypeEnum.InactiveContentSiteDetails, "Inactive Content Site Details", "")]
    public class InactiveContentSiteDetailsReport :
        PermissionsSummaryBaseReport<InactiveContentSiteDetailsViewModel, InactiveContentSiteDetailsViewModel>
    {
        //dependencies
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;
        private readonly ITaskRepository _taskRepository;
        private readonly ISettingsService _settingsService;
        private readonly IGlobalOptionsService _globalOptionsService;
        private readonly IMapper _mapper;

        /// <summary>
        /// Passes the shared repositories to PermissionsSummaryBaseReport and keeps the services
        /// that only this report uses; ControlType is fixed to ReportOnly for every instance.
        /// </summary>
        public InactiveContentSiteDetailsReport(ITenantRepository tenantRepository,
            ISharePointObjectsRepository sharePointObjectsRepository,
            IPrincipalRepository principalRepository,
            IReportRepository reportRepository,
            ISitesRepository sitesRepository,
            IUnifiedGroupsRepository unifiedGroupsRepository,
            ITaskRepository taskRepository,
            ISettingsService settingsService,
            IGlobalOptionsService globalOptionsService,
            IMapper mapper) :
            base(tenantRepository, sharePointObjectsRepository, principalRepository, reportRepository, sitesRepository)
        {
            _unifiedGroupsRepository = unifiedGroupsRepository;
            _taskRepository = taskRepository;
            _settingsService = settingsService;
            _globalOptionsService = globalOptionsService;
            _mapper = mapper;
            ReportSettings.ControlType = ReportControlTypeEnum.ReportOnly;
        }

        #region Methods

        /// <summary>
        /// Gathers every piece of the site details view from the filters and repositories, then
        /// builds it in one call to createViewModel.
        /// </summary>
        protected override async Task<InactiveContentSiteDetailsViewModel> loadDataInternal()
        {
            // N.B. IMPORTANT. Only explicit context CONSUMERS may use FirstOrDefault, as they are looking for the user-selected context.
            // NEVER use first or defaul fuction to fetch context, because it could introduce data leakage.

            //load data filters
            int siteId = _currentFilters.GetFilterValue<int>(BuiltinFilters.SiteCollectionsFilter).FirstOrDefault();
            // The tenant filter falls back to 0 when nothing is selected, and that value is passed
            // on to GetCachedSettings unchecked, unlike the site and task IDs below.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            int taskId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TaskFilter).FirstOrDefault();

            // An unset filter yields the int default 0 from FirstOrDefault, so either missing
            // selection ends the load with a null view model.
            if (siteId == 0 || taskId == 0)
                return null;

            // Fetch information about the site
            var idSingletonList = new List<int> { siteId };
            // The repository lookup takes a collection of IDs, hence the one-item list; First
            // throws InvalidOperationException when no connected site collection matches the ID.
            var siteDetails = _sitesRepository.GetConnectedSiteCollectionByDbId(idSingletonList).First();

            // The SharePoint object is awaited before the user stats start because they are
            // computed from it; the lookups after it are started without awaiting, so they run
            // concurrently.
            var usersTask = getSharePointObjectUserStats(
                await _sharePointObjectsRepository.GetSharePointObjectByIdAsync(siteDetails.SharePointObjectID, _cancellationToken));
            var adminTask = getSiteAdminsOrOwners(siteId);
            var additionalIcTaskDataTask = _taskRepository.GetAdditionalInactiveContentTaskData(new[] { taskId });
            var icSettingsTask = _settingsService.GetCachedSettings(tenantId);
            var groupTask = getGroupData(siteDetails);
            // The file count is keyed by the site's DatabaseId from siteDetails rather than by the
            // raw filter value.
            var filesTask = _sharePointObjectsRepository.GetFileCountForEntireSiteAsync(siteDetails.DatabaseId,
                _cancellationToken);

            //wait all
            await Task.WhenAll(usersTask, adminTask, icSettingsTask);

            //generate viewModel
            return createViewModel(siteDetails, usersTask.Result.Count, filesTask.Result, adminTask.Result,
                additionalIcTaskDataTask.Result.First(), icSettingsTask.Result.InactiveContentSettings, groupTask.Result.groupPrivacy, groupTask.Result.groupDescription);
        }

        /// <summary>
        /// Combines the loaded pieces into the view model; only the inactivity threshold is fetched
        /// here, read synchronously from the global options service.
        /// </summary>
        private InactiveContentSiteDetailsViewModel createViewModel(SiteInfoLite siteInfo,
            int allUserCount, int allFilesCount,
            List<BaseUserViewModel> admins,
            ExtendedInactiveContentTaskEntry additionalTaskData,
            InactiveContentSettingsDto icSettings,
            string groupPrivacy, string groupDescription)
        {
            // Each tile shows a count and names, through LinkTo, the report it points at: the user
            // count goes with PointUsers and the file count with SharePointFiles.
            var tiles = new List<ReportTileViewModel>
            {
                new ReportTileViewModel
                {
                    Label = "All Users",
                    Value = allUserCount,
                    LinkTo = ReportTypeEnum.PointUsers
                },
                new ReportTileViewModel
                {
                    Label = "All Files",
                    Value = allFilesCount,
                    LinkTo = ReportTypeEnum.SharePointFiles
                }
            };

            // Create viewModel
            var viewModel = new InactiveContentSiteDetailsViewModel
            {
                SiteType = siteInfo.SiteType,
                SiteName = siteInfo.SiteName,
                SiteAdmins = admins,
                Description = groupDescription,
                Privacy = groupPrivacy,
                CreatedOn = siteInfo.TimeCreated,
                SharingPolicyEnum = siteInfo.ExternalSharingCapability,
                LastActivityDaysAgo = DateTimeUtils.GetDaysSinceDate(additionalTaskData.LastActivity),
                Tiles = tiles,
                TaskStatus = additionalTaskData.TaskStatus,
                TaskCompletedBy = additionalTaskData.CompletedBy,
                TaskCompletedOn = additionalTaskData.CompletedOn,
                TaskCompletedWithAction = additionalTaskData.CompletedAction,
                ContentIsInactiveAfterDays = _globalOptionsService.GetOption_Integer(OptionIDEnum.InactiveContentDays).GetAwaiter().GetResult(),
                AvailableActions = icSettings.AutomationSettings.SupportedActions
            };

            return viewModel;
        }

        /// <summary>
        /// Loads the owners of the site or its group and maps each PrincipalInfo to a
        /// UserBasicViewModel; Cast then needs every mapped item to be a BaseUserViewModel, or it
        /// throws InvalidCastException when ToList enumerates.
        /// </summary>
        private async Task<List<BaseUserViewModel>> getSiteAdminsOrOwners(int siteId)
        {
            var admins = await _sitesRepository.GetSiteOrGroupOwners(siteId, _cancellationToken);
            return _mapper.Map<IEnumerable<PrincipalInfo>, IEnumerable<Business.Models.GridViewModels.UserViewModels.UserBasicViewModel>>(admins)
            .Cast<BaseUserViewModel>()
            .ToList();
        }

        /// <summary>
        /// Returns the privacy and description of the unified group linked to the site, as a named
        /// tuple.
        /// </summary>
        private async Task<(string groupPrivacy, string groupDescription)> getGroupData(SiteInfoBase siteDetails)
        {
            // Sites of type SPSite have no linked group to look up, so both values are null
            // without a repository call.
            if (siteDetails.SiteType == SiteTypeEnum.SPSite)
                return (null, null);

            var linkedGroups = await _unifiedGroupsRepository.GetUnifiedGroupByConnectedSiteIdAsync(new[] { siteDetails.DatabaseId });
            // Only the first linked group is used; when none is found, the null-conditional reads
            // give (null, null), the same as for SPSite.
            var group = linkedGroups.FirstOrDefault();
            return (group?.Visibility, group?.Description);
        }
        #endregion
    }
}
