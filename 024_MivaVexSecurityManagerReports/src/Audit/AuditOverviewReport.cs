/*
 * Loads audit log entries for the audit overview report. It reads the tenant, the action selection
 * and the date range from the current filters, turns the action selection into event names through
 * the base class, and queries the audit service. AuditReportBase then sorts, trims and maps
 * whatever this returns.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Audit.Query;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Audit
{
    [ReportDescriptor(
        ReportTypeEnum.RM_Audit_Overview,
        name: "Audit Logs Overview",
        reportDescription: "$Resources:Business,Reports.ReportDescription.AuditOverviewReport",
        reportTags: ReportTagEnum.PolicyEnforcement,
        SelectionType = Business.Enums.GridSelectionTypeEnum.None)]
    [ReportSecurity(SecurityManager.Base.Enums.PointRBSBasePermissionsEnum.Read)]
    public class AuditOverviewReport : AuditReportBase<AuditOverviewGridViewModel>
    {
        public AuditOverviewReport(
            ITenantRepository tenantRepository,
            IAuditService auditService,
            IMapper mapper)
            : base(tenantRepository, auditService, mapper)
        {
            ReportSettings.ControlType = ReportControlTypeEnum.Straightforward;
            // These registrations come on top of whatever filters the base classes register.
            registerFilter(BuiltinFilters.DateFilter);
            registerFilter(BuiltinFilters.AuditActionsFilter);
        }

        protected override async Task<IEnumerable<AuditData>> loadAuditData()
        {
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            // Unlike the tenant read, First needs a value to be present; the base setFilterValues
            // supplies a default of None for this filter.
            var auditActionsFilter = _currentFilters.GetFilterValue<AuditActionsFilterDTO>(BuiltinFilters.AuditActionsFilter).First();
            IEnumerable<string> auditActions = calculateAuditActions(auditActionsFilter);
            // The null-conditional covers a missing filter result, but First still needs at least
            // one element when a collection comes back.
            var dateFilterDto = _currentFilters.GetFilterValue<DateFilterDTO>(BuiltinFilters.DateFilter)?.First();

            // With no date range, no query is sent and the report gets an empty list.
            if (dateFilterDto == null)
                return new List<AuditData>();

            var tenantGuid = await _tenantRepository.GetTenantGuid(tenantId);
            var queryParams = new AuditOverviewQueryParams() { TenantGuid = tenantGuid, 
                Events = auditActions?.ToList(), From = dateFilterDto.From, To = dateFilterDto.To };
            // Export mode picks the export field selector; otherwise the default set of fields is
            // requested.
            FieldSelectorTypeEnum fieldSelectorType = _currentFilters.GetFilterValue<bool>(
                BuiltinFilters.ExportModeFilter).FirstOrDefault() ? FieldSelectorTypeEnum.Export : FieldSelectorTypeEnum.Default;
            var queryableProperties = QueryDataMapper.MapAuditOverviewQueryParams(queryParams);
            // One row beyond the report limit is requested so that checkForThrottling can tell the
            // limit was exceeded. For example, with a limit of 1000, up to 1001 rows come back; if
            // 1001 arrive, the report is marked throttled and cut to 1000.
            return _auditService.GetAuditReportData(queryableProperties, _cancellationToken, _auditService.MaxRowsInReport + 1, 
                true, fieldSelectorType);
        }
    }
}
