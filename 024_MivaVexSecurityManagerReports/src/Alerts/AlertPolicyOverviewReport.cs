/*
 * Lists the enabled alert policies of the selected tenant as a groupable grid. It loads every
 * alert instance for the tenant under the current security context and keeps the enabled ones. It
 * then fetches the custom mailing-list principals for those alerts in one call and groups their
 * emails by alert id. Each alert is mapped to a row, and the recipient types, custom recipients
 * and scope text are filled in after mapping. An empty result reports an alert-specific no-data
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.Alerts
{
    [ReportDescriptor(ReportTypeEnum.AlertsPolicy, "Alerts", "", IsReportGridGroupable = true)]
    public class AlertPolicyOverviewReport : ReportBase<AlertPolicyOverviewGridViewModel, IEnumerable<AlertPolicyOverviewGridViewModel>>
    {
        private readonly IAlertService _alertService;
        private readonly IAlertPrincipalService _alertPrincipalService;
        private readonly IMapper _mapper;

        public AlertPolicyOverviewReport(
            ITenantRepository tenantRepository,
            IAlertService alertService,
            IAlertPrincipalService alertPrincipalService, IMapper mapper) : base(tenantRepository)
        {
            _alertService = alertService;
            _alertPrincipalService = alertPrincipalService;
            _mapper = mapper;
            ReportSettings.ControlType = ReportControlTypeEnum.GridOnly;
        }

        protected override async Task<IEnumerable<AlertPolicyOverviewGridViewModel>> loadDataInternal()
        {
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();

            var items = await _alertService.GetAllAlertInstances(tenantId, _securityContext);

            var enabledAlerts = items.Where(a => a.IsEnabled).ToList();

            var customPrincipals = await _alertPrincipalService.GetSpecificMailingListPrincipals(enabledAlerts);

            // A lookup returns an empty sequence for a missing key. So an alert flagged for custom
            // users but with no principals gets an empty string, not an exception.
            var customRecipientsPerAlert = customPrincipals.ToLookup(a => a.AlertId, a => a.Email);

            var vm = enabledAlerts.Select(a =>
            {
                var viewModel = _mapper.Map<AlertPolicyOverviewGridViewModel>(a);
                viewModel.Recipients = getRecipientsTypesString(a.AlertMailingUserTypeFlag);
                // Alerts without the CustomUsers flag get null here, not an empty string.
                viewModel.CustomRecipients = a.AlertMailingUserTypeFlag.HasFlag(AlertMailingUserTypeEnum.CustomUsers)
                    ? string.Join("; ", customRecipientsPerAlert[a.Id])
                    : null;
                // Global scope shows just the object. A user group shows the object plus its email
                // when there is one. Anything else shows the object plus its URL, e.g. Object
                // "Finance" with RelativeUrl "/sites/fin" gives "Finance (/sites/fin)".
                if (viewModel.AlertScope.IsGlobalScope())
                {
                    viewModel.Scope = viewModel.Object;
                }
                else if (viewModel.AlertScope.HasFlag(AlertScopeEnum.UserGroup))
                {
                    viewModel.Scope = string.IsNullOrEmpty(viewModel.Email) ? viewModel.Object : viewModel.Object + " (" + viewModel.Email + ")";
                }
                else
                {
                    viewModel.Scope = viewModel.Object + " (" + viewModel.RelativeUrl + ")";
                }
                return viewModel;
            });
            // ToList runs the mapping once, here, rather than on every later enumeration of the
            // result.
            return vm.ToList();
        }

        private string getRecipientsTypesString(AlertMailingUserTypeEnum recipientType)
        {
            // Every enum member whose bits are all set in the flag is kept, then combined members
            // are dropped by the single-bit test. For example, flag 5 keeps members 1 and 4, and
            // also 5 if it is defined, but 5 & 4 = 4, so only 1 and 4 survive. Their descriptions
            // are joined with ", ". Distinct removes repeats that GetValues returns when several
            // names share one value.
            var result =
                Enum.GetValues(recipientType.GetType()).Cast<AlertMailingUserTypeEnum>().Distinct()
                    .Where(e => recipientType.HasFlag(e))
                        .Where(e => ((int)e & ((int)e - 1)) == 0)
                        .Select(r => r.GetDescription());
            return string.Join(", ", result);
        }

        protected override ReportStateEnum setReportStateBeforeLoad()
        {
            return base.setReportStateBeforeLoad();
        }

        protected override ReportStateEnum setReportStateAfterLoad()
        {
            var state = base.setReportStateAfterLoad();
            // Only NoData is replaced with the alerts-specific state; other states pass through.
            if (state == ReportStateEnum.NoData)
            {
                return ReportStateEnum.NoDataAvailableForAlertsReport;
            }
            return state;
        }
    }
}
