/*
 * Builds a grid-only report of the action logs recorded for one permissions review, with one row
 * per log detail. The concrete report reads the tenant, permissions-review and site-collection
 * filters and passes them to the shared base. The base's loadData fetches the review's action
 * logs, then fetches their details in one call as a lookup keyed by log id. It maps each detail
 * onto its own copy of the parent log's view-model, newest log first. The base also swaps the
 * generic no-data state for an action-log-specific one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base.DTO.Actions;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Actions;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.ActionReports
{
    [ReportDescriptor(ReportTypeEnum.PermissionsReviewActionOverview, "Actions", "", SelectionType = GridSelectionTypeEnum.None)]
    public class PermissionsReviewActionOverviewReport : PermissionsReviewActionOverviewReportBase<PermissionsReviewActionOverviewViewModel>
    {
        public PermissionsReviewActionOverviewReport(ITenantRepository tenantRepository, IActionLogsService actionLogsService, IMapper mapper) : base(tenantRepository, actionLogsService, mapper) { }

        protected override Task<IEnumerable<PermissionsReviewActionOverviewViewModel>> loadDataInternal()
        {
            // With no tenant selected, FirstOrDefault yields 0, and that 0 is passed on unchanged;
            // the review id below behaves the same way.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var permissionsReviewId =
                _currentFilters.GetFilterValue<int>(BuiltinFilters.PermissionsReviewFilter).FirstOrDefault();
            var siteIds = _currentFilters.GetFilterValue<int>(BuiltinFilters.SiteCollectionsFilter).ToList();
            return loadData(tenantId, permissionsReviewId, siteIds);
        }
    }

    public abstract class PermissionsReviewActionOverviewReportBase<TViewModel> : ReportBase<TViewModel, IEnumerable<TViewModel>>
        where TViewModel : ActionOverviewViewModel
    {
        private readonly IActionLogsService _actionLogsService;
        private readonly IMapper _mapper;

        protected PermissionsReviewActionOverviewReportBase(ITenantRepository tenantRepository, IActionLogsService actionLogsService, IMapper mapper) : base(tenantRepository)
        {
            _actionLogsService = actionLogsService;
            _mapper = mapper;
            ReportSettings.ControlType = ReportControlTypeEnum.GridOnly;
            registerFilter(BuiltinFilters.TenantsFilter);
        }
        protected async Task<IEnumerable<TViewModel>> loadData(int tenantId, int permissionsReviewId, List<int> siteIds)
        {
            // Materialised because the logs are enumerated twice: once to collect ids for the
            // details call and once in the loop.
            var userActionLogs = (await _actionLogsService.GetPermissionReviewActions(tenantId, permissionsReviewId, siteIds)).ToList();
            var actionLogDetails =
                await _actionLogsService.GetActionLogDetails(userActionLogs.Select(ual => ual.Id));
            var vm = new List<TViewModel>();

            // Rows come out grouped by log, newest ExecutionStartTime first. Within a log they
            // follow the order of its details, so a log with three details yields three adjacent
            // rows.
            foreach (var userActionLog in userActionLogs.OrderByDescending(log => log.ExecutionStartTime))
            {
                // A log with no entry in the details lookup contributes no rows at all.
                if (actionLogDetails.TryGetValue(userActionLog.Id, out var details))
                {
                    vm.AddRange(
                        // Project each detail of the log to its own view-model
                        details.Select(detail => _mapper.Map<UserActionLogDto, TViewModel>(userActionLog, opt => opt.AfterMap((src, dest) =>
                        {
                            // AfterMap runs after AutoMapper has copied the log's fields, so these
                            // per-detail values win over anything the mapping profile set. This is
                            // how rows from the same log differ from one another.
                            dest.DetailsJson = detail.Details;
                            dest.DetailsId = detail.Id;
                            dest.InitialDetailsJson = userActionLog.InitialDetails;
                        })))
                    );
                }
            }
            return vm;
        }

        protected override ReportStateEnum setReportStateAfterLoad()
        {
            var state = base.setReportStateAfterLoad();
            // Only NoData is replaced; every other state from the base passes through untouched.
            if (state == ReportStateEnum.NoData)
            {
                return ReportStateEnum.NoDataAvailableForActionLogsReport;
            }

            return state;
        }
    }
}
