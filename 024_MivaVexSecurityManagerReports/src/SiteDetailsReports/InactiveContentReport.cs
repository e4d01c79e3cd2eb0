/*
 * Lists inactive content for one tenant, limited by the caller's site and group permissions and by
 * the activity sites filter. Repository DTOs are mapped to grid rows through mappingOptions, which
 * stamps each DTO with the configured unused-days value before mapping and sets type text,
 * lifecycle flag and actions after it. Rows still active or inside their keep-until period are
 * dropped, and the rest are sorted by name. Each row then gets its owners from a second repository
 * query.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Tasks.Targeting;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.SiteDetailsReports
{
    [ReportDescriptor(MivaVex.SecurityManager.Base.Enums.Reports.ReportTypeEnum.InactiveContentReport, 
        "Inactive Content", 
        "$Resources:Business,Reports.ReportDescription.InactiveContentReport",
        ReportTagEnum.Content, ReportTagEnum.Page)]
    public class InactiveContentReport : ReportBase<InactiveContentReportGridViewModel, IEnumerable<InactiveContentReportGridViewModel>>
    {
        private readonly ISitesRepository _sitesRepository;
        private readonly ITaskSiteTargetService _taskSiteTargetService;
        private readonly IGlobalOptionsService _globalOptionsService;
        private readonly IMapper _mapper;

        public InactiveContentReport(
            ITenantRepository tenantRepository,
            ISitesRepository sitesRepository, 
            ITaskSiteTargetService taskSiteTargetService,
            IGlobalOptionsService globalOptionsService,
            IMapper mapper) : base(tenantRepository)
        {
            ReportSettings.ControlType = ReportControlTypeEnum.ReportWithOnlyFilters;

            _sitesRepository = sitesRepository;
            _taskSiteTargetService = taskSiteTargetService;
            _globalOptionsService = globalOptionsService;
            _mapper = mapper;

            // Registering the activity sites filter lets the caller narrow the report to chosen
            // sites; its values are read in loadDataInternal.
            registerFilter(BuiltinFilters.ActivitySitesFilter);
        }

        protected override async Task<IEnumerable<InactiveContentReportGridViewModel>> loadDataInternal()
        {
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var siteIds = _currentFilters.GetFilterValue<int>(BuiltinFilters.ActivitySitesFilter).ToList();

            // Marking the report throttled does not stop it; the data is still loaded below.
            if (!_tenantRepository.GetTenantById(tenantId).IsTeamsChatActivityEnabled)
            {
                markAsThrottled(ReportThrottlingStateEnum.TeamsActivityAccessDenied);
            }

            var sitePermissions = _securityContext.GetSitePermissions(tenantId);
            var groupPermissions = _securityContext.GetGroupPermissions(tenantId);

            // For both sites and groups, an empty permission set is replaced by a set holding only
            // -1 before the repository call.
            if (!sitePermissions.HasAnyPermission) { sitePermissions.DatabaseIdsWithPermissions = new HashSet<int>() { -1 }; }
            if (!groupPermissions.HasAnyPermission) { groupPermissions.DatabaseIdsWithPermissions = new HashSet<int>() { -1 }; }

            var dtos = await _sitesRepository.GetInactiveContentAsync(tenantId, sitePermissions, groupPermissions, siteIds, _cancellationToken);
            // The Where and OrderBy are deferred, so they run again each time rows is enumerated,
            // both in the loop below and when the caller reads the result; owners set in the loop
            // remain because they are stored on the mapped objects.
            var rows = _mapper.Map<IEnumerable<InactiveContentDto>, IEnumerable<InactiveContentReportGridViewModel>>(dtos, mappingOptions)
                .Where(u => !u.IsActive && !isInKeepUntilPeriod(u)).OrderBy(u => u.Name);
            // Owners are fetched for every DTO, including ones the filter drops, and grouped by
            // site collection ID; a row with no owners gets an empty sequence from the lookup.
            var owners = (await _sitesRepository.GetSiteOrGroupOwners(dtos.Select(s => s.DatabaseId).ToList(), _cancellationToken)).ToLookup(o => o.SiteCollectionID);
            foreach (var row in rows)
            {
                var ownersInfo = owners[row.DatabaseId];
                // Owners are mapped to basic user view models, then sorted by name.
                row.Owners = _mapper.Map<IEnumerable<MivaVex.SecurityManager.Base.RepositoryDataTypes.PrincipalOnSiteInfo>, List<Business.Models.GridViewModels.UserViewModels.UserBasicViewModel>>(ownersInfo).Cast<BaseUserViewModel>().OrderBy(x => x.Name).ToList();
            }

            return rows;
        }

        private void mappingOptions(IMappingOperationOptions<IEnumerable<InactiveContentDto>, IEnumerable<InactiveContentReportGridViewModel>> opts)
        {
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            // Sites already targeted for the inactive category; a null result leaves the lookup
            // null, and the lifecycle flag below then becomes false.
            var siteIdsSet = _taskSiteTargetService.GetSiteIdsForInactiveCategory(tenantId, true).GetAwaiter().GetResult();
            var siteIdsLookup = siteIdsSet?.ToLookup(r => r);

            var unusedDays = _globalOptionsService.GetOption_Integer(OptionIDEnum.InactiveContentDays).GetAwaiter().GetResult();

            // BeforeMap writes the threshold onto the source DTOs, so the mapping sees it in each
            // UnusedDays.
            opts.BeforeMap((src, dest) => src.ForEach(s => s.UnusedDays = unusedDays));
            opts.AfterMap((src, dest) => dest.ForEach(d =>
            {
                d.Type = getTypeText(d.SiteType);
                d.IsLifecycleManagementEnabled = siteIdsLookup?.Contains(d.DatabaseId) ?? false;
                d.Actions = ActionsHelper.GetActions(d, MivaVex.SecurityManager.Base.Enums.Reports.ReportTypeEnum.InactiveContentReport);
            }));
        }

        /// <summary>
        /// Checks run in order, so a type for which IsGroup holds is labelled as a group before
        /// IsTeam is tried; a type matching none gives an empty string.
        /// </summary>
        private string getTypeText(SiteTypeEnum siteType)
        {
            if (siteType.IsGroup())
            {
                return "Microsoft 365 Group";
            }
            else if (siteType.IsTeam())
            {
                return "Microsoft Team";
            }
            else if (siteType == SiteTypeEnum.Site)
            {
                return "Site";
            }
            else if (siteType == SiteTypeEnum.OneDrive)
            {
                return "OneDrive";
            }
            return string.Empty;
        }

        private bool isInKeepUntilPeriod(InactiveContentReportGridViewModel row)
        {
            // A row with no keep-until date is never in the period, so IsActive alone decides
            // whether it is shown.
            return row.KeepUntilDate.HasValue && DateTimeUtils.IsBeforeDate(DateTime.Today, row.KeepUntilDate.Value);
        }
    }
}
