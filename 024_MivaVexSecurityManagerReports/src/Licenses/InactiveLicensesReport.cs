/*
 * Builds a per-user dataset of licensed users who count as inactive for one tenant.
 * loadDataInternal reads the tenant from the filters and loads the tenant's first installation
 * date and the configured inactivity day count. It then asks the licenses repository for inactive
 * users that still hold licenses. Unless the caller has global read access, the list is narrowed
 * to the caller's subordinates. While the installation is younger than the inactivity window,
 * users with no recorded login are dropped, and the remaining entries are mapped one-to-one into
 * grid rows.
 */
using MivaVex.SecurityManager.Base.Constants.SecurityConstants;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Extensions;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Models.Filters;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Licenses;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Licenses;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Licenses
{
    [ReportSecurity(PointRBSBasePermissionsEnum.Licenses, PointRBSBasePermissionsOperationEnum.Export)]
    [ReportDescriptor(
        ReportTypeEnum.InactiveLicenses,
        "Inactive Licenses",
        "$Resources:Business,Reports.ReportDescription.InactiveLicenses",
        new ReportTagEnum[] { ReportTagEnum.Licenses },
        IsReportGridGroupable = true,
        AutoGenerateReportInWizard = true
        )]
    public class InactiveLicensesReport : ReportBase<InactiveLicensesGridViewModel, IEnumerable<InactiveLicensesGridViewModel>>
    {
        private readonly ILicensesRepository _licensesRepository;
        private readonly ISettingsService _settingsService;

        public InactiveLicensesReport(ITenantRepository tenantRepository, ILicensesRepository licensesRepository, ISettingsService settingsService) : base(tenantRepository)
        {
            _licensesRepository = licensesRepository;
            _settingsService = settingsService;
            ReportSettings.ControlType = ReportControlTypeEnum.Dataset;
        }

        protected override async Task<IEnumerable<InactiveLicensesGridViewModel>> loadDataInternal()
        {
            // FirstOrDefault yields 0 when the tenant filter has no value, and that 0 is then
            // passed to every lookup below.
            int tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            // FirstInstallationDate is nullable; a null becomes DateTime.MinValue at the filter
            // call, which makes the filter return every user unchanged.
            var firstInstallationDate = (await _tenantRepository.GetTenantByDatabaseId(tenantId)).FirstInstallationDate;
            // DaysToConsiderInactive is used twice: it goes to the repository query and also sets
            // the window used by the installation-age check.
            int licenseInactivityDays = (await (_settingsService.GetLicensesReportsSettings(tenantId))).DaysToConsiderInactive;

            var licensedInactiveUsersList = await _licensesRepository.GetInactiveUsersWithAssignedLicenses(tenantId, licenseInactivityDays, _cancellationToken);

            var subordinates = _securityContext.GetSubordinates(tenantId);

            if (!subordinates.HasGlobalReadAccess)
            {
                // A HashSet makes each membership test in the Where below constant-time instead of
                // a scan of the id list.
                var subordinateIds = subordinates.DatabaseIdsWithPermissions.ToHashSet();
                // Where is deferred, so this restriction runs when the mapping loop enumerates the
                // sequence.
                licensedInactiveUsersList = licensedInactiveUsersList.Where(x => subordinateIds.Contains(x.PrincipalId));
            }

            var filteredData = filterUsersWithEmptyLastLoggedInProperty(licensedInactiveUsersList, licenseInactivityDays, firstInstallationDate.GetValueOrDefault());

            return mapRepositoryDataToViewModel(filteredData);
        }

        // Copies each entry into a grid row, substituting "N/A" for a null or empty Department or
        // Country. PrincipalType is always User, and Actions is computed per entry from the report
        // type.
        protected IEnumerable<InactiveLicensesGridViewModel> mapRepositoryDataToViewModel(IEnumerable<LicensedInactiveUserObjectEntry> licensedInactiveUsersList)
        {
            var data = new List<InactiveLicensesGridViewModel>();

            foreach (LicensedInactiveUserObjectEntry licensedInactiveUser in licensedInactiveUsersList)
            {
                data.Add(new InactiveLicensesGridViewModel
                {
                    Department = !string.IsNullOrEmpty(licensedInactiveUser.Department) ? licensedInactiveUser.Department : "N/A",
                    Country = !string.IsNullOrEmpty(licensedInactiveUser.Country) ? licensedInactiveUser.Country : "N/A",
                    IsDeleted = licensedInactiveUser.IsDeleted,
                    IsExternalUser = licensedInactiveUser.IsExternalUser,
                    LicenseStatus = licensedInactiveUser.LicenseStatus,
                    LicenseTitle = licensedInactiveUser.LicenseTitle,
                    Name = licensedInactiveUser.DisplayName,
                    Email = licensedInactiveUser.Email,
                    ManagerId = licensedInactiveUser.ManagerId,
                    Manager = licensedInactiveUser.Manager,
                    PrincipalType = PrincipalTypeEnum.User,
                    SignInEnabled = licensedInactiveUser.SignInEnabled,
                    UserId = licensedInactiveUser.PrincipalId,
                    LastLoggedIn = licensedInactiveUser.LastLoggedIn,
                    Actions = ActionsHelper.GetActions(licensedInactiveUser, ReportType),
                    UserGuid = licensedInactiveUser.UserGuid,
                    SkuId = licensedInactiveUser.SkuId,
                });
            }
            return data;
        }

        // Example: with a 30-day window, an install 10 days old gives install+30 = 20 days ahead,
        // which is not before now, so the filter applies. An install 40 days old gives 10 days
        // ago, which is before now, so all users are returned.
        private IEnumerable<LicensedInactiveUserObjectEntry> filterUsersWithEmptyLastLoggedInProperty(IEnumerable<LicensedInactiveUserObjectEntry> users, int licenseInactivityDays, DateTime firstInstallationDate)
        {
            if (firstInstallationDate.AddDays(licenseInactivityDays) < DateTime.UtcNow)
            {
                return users;
            }
            // Removes only users with no LastLoggedIn who are sign-in enabled and not deleted; a
            // null SignInEnabled counts as enabled and a null IsDeleted counts as not deleted.
            // Disabled or deleted users without a login are kept.
            return users.Where(user =>
                !(!user.LastLoggedIn.HasValue
                  && user.SignInEnabled != false
                  && user.IsDeleted != true)
            );
        }
    }
}
