/*
 * Builds the license dashboard card for one tenant. It reads the tenant id from the tenant filter
 * and the tenant's inactivity-day setting, then loads one overview row per license type. The rows
 * are added into counts and costs, counting only licenses that have a known, non-zero price and
 * are enabled; rows with no price are only tallied as unknown. The two cost totals are rounded
 * once at the end. The class carries the ManageLicense permission attribute.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.CustomModels.Dashboard;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Business.Services.Contracts;

namespace MivaVex.SecurityManager.Reports.Dashboard
{
    [ReportSecurity(PointRBSBasePermissionsEnum.ManageLicense)]
    [ReportDescriptor(ReportTypeEnum.DashboardLicensesInfo, "Dashboard Licenses Info Report")]
    public class DashboardLicensesInfo : ReportBase<DashboardLicensesInfoViewModel, DashboardLicensesInfoViewModel>
    {
        private readonly ILicensesRepository _licensesRepository;
        private readonly ISettingsService _settingsService;
        public DashboardLicensesInfo(ITenantRepository tenantRepository, ILicensesRepository licensesRepository,
            ISettingsService settingsService) : base(tenantRepository)
        {
            _licensesRepository = licensesRepository;
            _settingsService = settingsService;
            ReportSettings.ControlType = ReportControlTypeEnum.DashboardCard;
        }

        protected override async Task<DashboardLicensesInfoViewModel> loadDataInternal()
        {
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            // This day count is passed to the repository, which uses it to fill each row's
            // InactiveLicenses.
            var daysToCheckIfUserIsActive = (await _settingsService.GetLicensesReportsSettings(tenantId))
                .DaysToConsiderInactive;

            var licensesOverview =
                await _licensesRepository.GetLicensesOverviewOnTenant(tenantId, daysToCheckIfUserIsActive,
                    _cancellationToken);
            var licensesInfo = new DashboardLicensesInfoViewModel();

            // Inside this lambda, return skips to the next row, the same way continue would in a
            // loop.
            licensesOverview.ForEach(licenseData =>
            {
                // Licenses with no known price add only to LicensesWithUnknownPriceCount and stay
                // out of every total.
                double? pricePerUser = licenseData.GetPricePerUser();
                if (!pricePerUser.HasValue)
                {
                    licensesInfo.LicensesWithUnknownPriceCount++;
                    return;
                }

                // A price under 0.001 in absolute value counts as free. Free licenses and disabled
                // licenses are skipped without touching any counter.
                if (Math.Abs(pricePerUser.Value) < 0.001 ||
                    !licenseData.CapabilityStatus.IsLicenseEnabled()) //filter out free licenses
                {
                    return;
                }

                // Example: 50 assigned with 8 inactive gives 42 active.
                var activeLicensesCount = licenseData.AssignedLicenses - licenseData.InactiveLicenses;
                var unassignedLicensesCount =
                    licenseData.TotalLicenses.GetUnassignedLicensesCount(licenseData.AssignedLicenses);

                licensesInfo.TotalLicensesCount += licenseData.TotalLicenses;
                licensesInfo.ActiveLicensesCount += activeLicensesCount;
                licensesInfo.InactiveLicensesCount += licenseData.InactiveLicenses;
                licensesInfo.UnassignedLicensesCount += unassignedLicensesCount;
                // Cost is based on all purchased licenses, not just assigned ones. For example,
                // 100 licenses at 10.0 cost 1000, and 8 inactive at 10.0 give 80 in potential
                // savings.
                licensesInfo.TotalLicensesCost += licenseData.TotalLicenses * pricePerUser.Value;
                licensesInfo.PotentialLicensesSavings += licenseData.InactiveLicenses * pricePerUser.Value;
            });

            // Rounding happens once, after summing, so rounding errors from each row do not pile
            // up.
            licensesInfo.TotalLicensesCost = licensesInfo.TotalLicensesCost.GetRoundedCost();
            licensesInfo.PotentialLicensesSavings = licensesInfo.PotentialLicensesSavings.GetRoundedCost();

            return licensesInfo;
        }
    }
}
