/*
 * Produces an Exchange audit log report from a date range, a choice of Exchange actions and
 * optional mailbox names. loadAuditData returns an empty list when there is no date range, turns
 * mailbox entries that are not full addresses into wildcard patterns, and sends a query built by
 * QueryDataMapper to the audit service. Two state overrides change the outcome around loading.
 * Before the load, a DataFound state becomes ExchangeManagementConfigurationNotEnabled when
 * Exchange activity collection is off. After the load, a Success state becomes
 * NoActionPermisionOnRows when the user cannot generate the report and the tenant protects user
 * privacy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.Setup;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Business;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Audit.Enum;
using MivaVex.SecurityManager.Business.Audit.Query;
using MivaVex.SecurityManager.Business.Audit.Query.Model;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Filters.Enums;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.Audit.Exchange
{
    [ReportSecurity(PointRBSBasePermissionsEnum.ReadRules, PointRBSBasePermissionsOperationEnum.Or)]
    [ReportDescriptor(ReportTypeEnum.ExchangeReport, "Exchange Logs", "$Resources:Business,Reports.ReportDescription.ExchangeReport", ReportTagEnum.POINT17)]
    public class ExchangeReport : AuditReportBase<AuditOverviewGridViewModel>
    {
        public ExchangeReport(ITenantRepository tenantRepository, IAuditService auditService, IMapper mapper) : base(tenantRepository, auditService, mapper)
        {
            ReportSettings.ControlType = ReportControlTypeEnum.AuditControl;

            registerFilter(BuiltinFilters.DateFilter);
            registerFilter(BuiltinFilters.AuditActionsFilter, new FilterSettings
            {
                Properties =
                {
                    AuditActivityCategory = ManagementConfigurationOperationTypeEnum.Exchange
                }
            });
            registerFilter(BuiltinFilters.ExchangeMailbox);
        }

        protected override async Task<IEnumerable<AuditData>> loadAuditData()
        {
            // A null collection gives a null date and so an empty report; an empty collection
            // makes First throw.
            var dateFilterDto = _currentFilters.GetFilterValue<DateFilterDTO>(BuiltinFilters.DateFilter)?.First();
            if (dateFilterDto is null)
            {
                return new List<AuditData>();
            }

            // FirstOrDefault yields 0 when no tenant value is set.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var tenantGuid = await _tenantRepository.GetTenantGuid(tenantId);

            // local method 
            static IEnumerable<string> Expand(IEnumerable<string> s)
            {
                // Each entry that is not a valid address by EmailAddressAttribute gets a "*"
                // appended, so "sales" becomes "sales*" while a full address stays as it is; null
                // input returns null. The Select is lazy and runs only when the result is
                // enumerated.
                var _emailAttribute = new System.ComponentModel.DataAnnotations.EmailAddressAttribute();
                return s?.Select((mail) => { return _emailAttribute.IsValid(mail) ? mail : mail + "*"; });
            }

            var emailAddresses = _currentFilters.GetFilterValue<string>(BuiltinFilters.ExchangeMailbox).ToList();
            IEnumerable<string> expandedEmailAddresses = null;

            // With no mailbox entries the list stays null rather than empty.
            if (emailAddresses.Any())
            {
                expandedEmailAddresses = Expand(emailAddresses);
            }

            var auditActionsData = _currentFilters.GetFilterValue<AuditActionsFilterDTO>(BuiltinFilters.AuditActionsFilter).First();
            // When no action is chosen, the Exchange option is used, which stands for the whole
            // Exchange action set.
            auditActionsData.SelectedOption = (auditActionsData.SelectedOption == AuditActionsFilterEnum.None) ? AuditActionsFilterEnum.Exchange : auditActionsData.SelectedOption;
            var auditActions = calculateAuditActions(auditActionsData);

            var auditQuery = QueryDataMapper.MapExchangeQueryObject(tenantGuid, auditActions, dateFilterDto, expandedEmailAddresses);
            // Export mode asks for the Security field set; otherwise the Base set is used.
            var fieldSelectorType = _currentFilters.GetFilterValue<bool>(BuiltinFilters.ExportModeFilter).FirstOrDefault() ? FieldSelectorTypeEnum.Security : FieldSelectorTypeEnum.Base;
            // One row past the report limit is requested so that a cut result can be recognised.
            return _auditService.GetAuditReportData(auditQuery, _cancellationToken, _auditService.MaxRowsInReport + 1, fieldSelectorType: fieldSelectorType);
        }

        protected override ReportStateEnum setReportStateBeforeLoad()
        {
            ReportStateEnum ret = base.setReportStateBeforeLoad();
            // Only the DataFound state is changed; any other state from the base class passes
            // through unchanged.
            if (ret == ReportStateEnum.DataFound && !ManagementConfigurationCache.Instance.IsCollectingExchangeActivities())
            {
                return ReportStateEnum.ExchangeManagementConfigurationNotEnabled;
            }
            return ret;
        }

        protected override ReportStateEnum setReportStateAfterLoad()
        {
            ReportStateEnum ret = base.setReportStateAfterLoad();
            // Only a Success result can be replaced, and the tenant lookup happens only when the
            // user lacks permission to generate the report.
            if (!canUserGenerateReport() && ret == ReportStateEnum.Success)
            {
                int tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
                var tenantData = _tenantRepository.GetTenantById(tenantId);
                // When the tenant does not protect user privacy, the Success state from the base
                // class is kept.
                if (tenantData.ProtectUserPrivacy)
                {
                    return ReportStateEnum.NoActionPermisionOnRows;
                }
            }
            return ret;
        }
    }
}
