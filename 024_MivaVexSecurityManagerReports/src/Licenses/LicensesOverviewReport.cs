/*
 * Builds the licenses overview grid for one tenant. loadDataInternal reads the tenant from the
 * current filters and looks up that tenant's license-report settings to get an inactivity
 * threshold. It then asks the licenses repository for utilization entries using that threshold and
 * maps each entry to a grid row with its actions attached, sorted by name.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Licenses;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Licenses;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Business.Enums;
using System;
using MivaVex.SecurityManager.Business.Utilities;

namespace MivaVex.SecurityManager.Reports.Licenses
{
    [ReportDescriptor(ReportTypeEnum.LICENSES_OVERVIEW_REPORT, "Licenses Overview", "$Resources:Business,Reports.ReportDescription.LicensesOverview", new[] { ReportTagEnum.MICROSOFT_365 },
        AutoGenerateReportInWizard = true, SelectionType = GridSelectionTypeEnum.Single)]
    [ReportSecurity(PointRBSBasePermissionsEnum.TENANT_CONFIGURATION)]
    public class LicensesOverviewReport : ReportBase<LicensesOverviewGridViewModel, IEnumerable<LicensesOverviewGridViewModel>>
    {
        private readonly ILicensesRepository _licensesRepository;
        private readonly IMapper _mapper;
        private readonly ISettingsService _settingsService;

        public LicensesOverviewReport(ITenantRepository tenantRepository, ILicensesRepository licensesRepository, IMapper mapper, ISettingsService settingsService) : base(tenantRepository)
        {
            _licensesRepository = licensesRepository;
            _mapper = mapper;
            _settingsService = settingsService;

            ReportSettings.ControlType = ReportControlTypeEnum.GRID_CELL;
        }

        protected override async Task<IEnumerable<LicensesOverviewGridViewModel>> loadDataInternal()
        {
            // Only the first selected tenant is used; if the filter holds no tenant this yields 0.
            int tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();

            var toolSettings = await _settingsService.GetLicensesReportsSettings(tenantId);
            // This per-tenant day count is passed to the repository as the inactivity threshold,
            // so the repository result depends on the tenant's setting rather than a fixed value.
            int minimumInactiveDaysForWarning = toolSettings.DaysToConsiderInactive;

            var entries = await _licensesRepository.GetLicensesOverviewOnTenant(tenantId, minimumInactiveDaysForWarning, _cancellationToken);

            // AfterMap runs after AutoMapper has filled the row, so ActionsHelper sees the mapped
            // values when choosing actions for this report type. Both the mapping and the sort are
            // deferred until the returned sequence is enumerated.
            var overviewGridModels = entries.Select(lic => _mapper.Map<LicenseUtilizationEntry, LicensesOverviewGridViewModel>(lic, opt => opt.AfterMap((src, dest) => dest.Actions = ActionsHelper.GetActions(dest, ReportType))))
                                              .OrderBy(x => x.Name);

            return overviewGridModels;
        }
    }
}
