/*
 * Summarizes lifecycle review outcomes for one tenant over the date range from the
 * inactive-content date filter. Governance records for the tenant are grouped by database id and
 * request date, so each group counts as one review. The result holds the total number of groups
 * and a count per completed action. Each group's action is taken from its first record.
 */
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using System;
using System.Linq;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Base.Extensions;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Base.Models.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;

namespace MivaVex.SecurityManager.Reports.LifecycleManagement.Governance
{
    [ReportSecurity(PointRBSBasePermissionsEnum.ViewLifecycleManagementDashboard)]
    [ReportDescriptor(ReportTypeEnum.LifecycleManagementDashboardCharts, "Lifecycle Management Dashboard", "", new ReportTagEnum[] { })]
    public class LifecycleManagementDashboardChartsReport : ReportBase<LifecycleManagementDashboardChartsDTO, LifecycleManagementDashboardChartsDTO>
    {
        private ITaskRepository _taskRepository;
        private IMapper _mapper;
        public LifecycleManagementDashboardChartsReport(ITenantRepository tenantRepository, ITaskRepository taskRepository, IMapper mapper) : base(tenantRepository)
        {
            _taskRepository = taskRepository;
            _mapper = mapper;
            registerFilter(BuiltinFilters.InactiveContentDateFilter);
            ReportSettings.ControlType = ReportControlTypeEnum.Summary;
        }
        protected override async Task<LifecycleManagementDashboardChartsDTO> loadDataInternal()
        {
            int tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var dateRange = _currentFilters.GetFilterValue<DateFilterDTO>(BuiltinFilters.InactiveContentDateFilter)?.First();
            var dateFrom = dateRange.From;
            var dateTo = dateRange.To;
            // The anonymous-type key compares by value, so records sharing DatabaseId and
            // RequestDate fall into one group.
            var inactiveContentList = (await _taskRepository.GetInactiveContentGovernanceInfos(tenantId, dateFrom, dateTo)).GroupBy(r => new { r.DatabaseId, r.RequestDate });
            // The total counts groups, not records; for example, five records spread over three
            // (DatabaseId, RequestDate) pairs give 3.
            var data = new LifecycleManagementDashboardChartsDTO() { TotalLifecycleReviews = inactiveContentList.Count() };

            inactiveContentList.ForEach(r =>
            {
                // Only the first record of each group decides its category; any action other than
                // Kept, Archived or Deleted counts as Unresolved.
                switch (r.First().CompletedAction)
                {
                    case (InactiveContentActionsEnum.Kept):
                        // The counters are nullable and start as null; null + 1 would stay null,
                        // so the first hit sets 1 explicitly. A category never hit remains null
                        // rather than 0.
                        data.KeptAction = (data.KeptAction != null ? data.KeptAction + 1 : 1);
                        break;
                    case (InactiveContentActionsEnum.Archived):
                        data.ArchivedAction = (data.ArchivedAction != null ? data.ArchivedAction + 1 : 1);
                        break;
                    case (InactiveContentActionsEnum.Deleted):
                        data.DeletedAction = (data.DeletedAction != null ? data.DeletedAction + 1 : 1);
                        break;
                    default:
                        data.Unresolved = (data.Unresolved != null ? data.Unresolved + 1 : 1);
                        break;
                }
            });

            return data;
        }
    }
}
