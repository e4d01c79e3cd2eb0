/*
 * Replays the audit query that was saved with a triggered alert's history record. loadAuditData
 * parses the alert history id from its filter as a GUID, loads that record, rebuilds the query
 * from its stored JSON and runs it. The constructor registers no filters; the history id filter is
 * read directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.Setup;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Audit.Query.Model;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.Audit.Alerts
{
    [ReportDescriptor(ReportTypeEnum.AlertHistoryDetailsAuditReport, "Triggered Alert Audit Details", "Alert History Details Report", ReportTagEnum.POINT17)]
    public class AlertHistoryDetailsAuditReport : AuditReportBase<AuditOverviewGridViewModel>
    {
        private readonly IAlertHistoryService _alertHistoryService;

        public AlertHistoryDetailsAuditReport(ITenantRepository tenantRepository, IAuditService auditService, IMapper mapper, IAlertHistoryService alertHistoryService)
            : base(tenantRepository, auditService, mapper)
        {
            ReportSettings.ControlType = ReportControlTypeEnum.AuditControl;
            _alertHistoryService = alertHistoryService;
        }

        protected override async Task<IEnumerable<AuditData>> loadAuditData()
        {
            // First throws when no id is supplied, and Guid.Parse throws when the text is not a
            // GUID.
            var historyId = Guid.Parse(_currentFilters.GetFilterValue<string>(BuiltinFilters.AlertHistoryIdFilter).First());
            var alertHistoryDetails = await _alertHistoryService.GetAlertHistoryDetails(historyId);
            var auditQuery = AlertHistoryQueryable.GetAuditQueryFromJSON(alertHistoryDetails.AuditQuery);
            // Always uses the Security field set, whatever the export mode, and asks for one row
            // past MaxRowsInReport so that truncation can be detected.
            return _auditService.GetAuditReportData(auditQuery, _cancellationToken, _auditService.MaxRowsInReport + 1, fieldSelectorType: FieldSelectorTypeEnum.Security);
        }
    }
}
