/*
 * Shows the alert history of the selected tenant over a date range as a grid. The report registers
 * a date filter and, without a date value, returns an empty list without calling the history
 * service. Otherwise it fetches the history entries for the range under the security context and
 * maps each one to a row. Each row gets a running DatabaseId and its actions, and rows are sorted
 * by status, then newest PerformedOn first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Alerts;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.Alerts
{
    [ReportDescriptor(ReportTypeEnum.AlertsHistory, "Alerts History", "")]
    public class AlertsHistoryReport : ReportBase<AlertsHistoryGridViewModel, IEnumerable<AlertsHistoryGridViewModel>>
    {
        private readonly IAlertService _alertService;
        private readonly IAlertHistoryService _alertHistoryService;
        private readonly IMapper _mapper;

        public AlertsHistoryReport(
            ITenantRepository tenantRepository,
            IAlertService alertService,
            IAlertHistoryService alertHistoryService, IMapper mapper) : base(tenantRepository)
        {
            _alertService = alertService;
            _alertHistoryService = alertHistoryService;
            _mapper = mapper;
            ReportSettings.ControlType = ReportControlTypeEnum.GridOnly;
            registerFilter(BuiltinFilters.DateFilter);
        }

        protected override async Task<IEnumerable<AlertsHistoryGridViewModel>> loadDataInternal()
        {
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            // Only the first date value is used.
            var dateFilter = _currentFilters.GetFilterValue<DateFilterDTO>(BuiltinFilters.DateFilter)?.First();
            if (dateFilter == null)
            {
                return new List<AlertsHistoryGridViewModel>();
            }
            var items = await _alertHistoryService.GetAlertsHistory(tenantId, dateFilter.From, dateFilter.To, _securityContext);
            // The counter is captured by the AfterMap closure, so ids follow the order the service
            // returned items in, not the sorted display order. The result is not materialised, so
            // each enumeration reruns the mapping and the count carries on, e.g. 4, 5, 6 on a
            // second pass over three items.
            var dummyDbId = 1;
            return items.Select(ah => _mapper.Map<AlertHistoryDTO, AlertsHistoryGridViewModel>(ah, opt => opt.AfterMap(((src, dest) =>
                {
                    dest.DatabaseId = dummyDbId++;
                    // This runs after DatabaseId is assigned, so dest already carries its id when
                    // handed to GetActions.
                    dest.Actions = ActionsHelper.GetActions(dest, ReportTypeEnum.AlertsHistory, null);
                })))).OrderBy(x => x.Status).ThenByDescending(x => x.PerformedOn);
        }

        protected override ReportStateEnum setReportStateBeforeLoad()
        {
            return base.setReportStateBeforeLoad();
        }
    }
}
