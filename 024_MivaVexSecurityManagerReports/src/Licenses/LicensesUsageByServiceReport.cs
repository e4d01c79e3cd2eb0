/*
 * Produces a per-service license usage grid for one tenant. Each active-user detail entry from the
 * licenses repository becomes one row per Microsoft365ServiceTypeEnum value. Each row carries the
 * user's profile fields plus that service's license flag, assignment date, last activity and a
 * days-unused text. Callers without global read access see only rows for principals they hold
 * permissions on. Rows are ordered by the service's last activity date and then by service name.
 */
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.Licenses;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Licenses;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Licenses;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Licenses
{
    [ReportDescriptor(ReportTypeEnum.LICENSES_USAGE_BY_SERVICE_REPORT, "Licenses Usage by Service", "$Resources:Business,Reports.ReportDescription.LicensesUsageByService", new[] { ReportTagEnum.MICROSOFT_365 },
        AutoGenerateReportInWizard = true, SelectionType = GridSelectionTypeEnum.Single, IsReportGridGroupable = true)]
    [ReportSecurity(PointRBSBasePermissionsEnum.USERS, PointRBSBasePermissionsOperationEnum.READ)]
    public class LicensesUsageByServiceReport : ReportBase<LicensesUsageByServiceViewModel, IEnumerable<LicensesUsageByServiceViewModel>>
    {
        private readonly ILicensesRepository _licensesRepository;

        public LicensesUsageByServiceReport(ITenantRepository tenantRepository, ILicensesRepository licensesRepository) : base(tenantRepository)
        {
            _licensesRepository = licensesRepository;

            ReportSettings.ControlType = ReportControlTypeEnum.GRID_CELL;
        }

        protected override async Task<IEnumerable<LicensesUsageByServiceViewModel>> loadDataInternal()
        {
            // Only the first tenant in the filter is used; an empty filter gives 0.
            int tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            IEnumerable<Microsoft365ActiveUserDetailEntry> activeUserLicensesUsageDetails = await _licensesRepository.GetLicensesUsageByServiceOnTenant(tenantId, _cancellationToken);

            // The subordinate set is requested for the same tenant as the data, so the permission
            // check matches the entries being filtered.
            var securityContext = _securityContext.GetSubordinates(tenantId);
            if (!securityContext.HasGlobalReadAccess)
            {
                // The ids go into a HashSet so each entry's lookup is constant time; the Where is
                // deferred and runs when mapRepositoryDataToViewModel iterates it.
                var subordinateIds = securityContext.DatabaseIdsWithPermissions.ToHashSet();
                activeUserLicensesUsageDetails = activeUserLicensesUsageDetails.Where(x => subordinateIds.Contains(x.PrincipalId));
            }

            return mapRepositoryDataToViewModel(activeUserLicensesUsageDetails);
        }

        // Builds the full row list eagerly, one row per user per enum value, so n users and k
        // service types give n×k rows; for example, 3 users and 6 types give 18 rows.
        protected IEnumerable<LicensesUsageByServiceViewModel> mapRepositoryDataToViewModel(IEnumerable<Microsoft365ActiveUserDetailEntry> activeUserLicensesUsageDetails)
        {
            List<LicensesUsageByServiceViewModel> recordRows = new List<LicensesUsageByServiceViewModel>();

            foreach (var data in activeUserLicensesUsageDetails)
            {
                // Enum.GetValues lists every member of the enum, so a member without a matching
                // case in populateRowWithServiceData makes the whole report throw.
                foreach (var serviceType in (Microsoft365ServiceTypeEnum[])Enum.GetValues(typeof(Microsoft365ServiceTypeEnum)))
                {
                    var recordRow = populateRowWithData(data, serviceType);
                    recordRows.Add(recordRow);
                }
            }

            // ServiceLastActivityDate is nullable, and LINQ's default comparer puts null before
            // any date. Never-used services therefore come first, followed by the oldest activity,
            // with ties broken by service name.
            return recordRows.OrderBy(c => c.ServiceLastActivityDate)
                             .ThenBy(s => s.Name);
        }

        // Copies the user-level fields, which are identical on every row for that user, then fills
        // the service-specific columns; the row Name is the service's description text.
        private LicensesUsageByServiceViewModel populateRowWithData(Microsoft365ActiveUserDetailEntry userData, Microsoft365ServiceTypeEnum serviceType)
        {
            var recordRow = new LicensesUsageByServiceViewModel
            {
                Name = serviceType.GetDescription(),
                UserId = userData.PrincipalId,
                UserDisplayName = userData.DisplayName,
                PrincipalType = PrincipalTypeEnum.USER,
                IsExternalUser = userData.IsExternalUser,
                SignInEnabled = userData.SignInEnabled,
                IsDeleted = userData.IsDeleted,
                Department = userData.Department,
                Country = userData.Country,
                Email = userData.Email,
                ManagerId = userData.ManagerId,
                Manager = userData.Manager,
                DataRefreshByMicrosoftDate = userData.ReportRefreshDate
            };

            populateRowWithServiceData(recordRow, userData, serviceType);

            return recordRow;
        }

        // Each case reads the same four facts from that service's own columns on the entry. The
        // days-unused value is derived from the same last-activity date stored in
        // ServiceLastActivityDate, so the two always agree.
        private void populateRowWithServiceData(LicensesUsageByServiceViewModel row, Microsoft365ActiveUserDetailEntry userData, Microsoft365ServiceTypeEnum serviceType)
        {
            switch (serviceType)
            {
                case Microsoft365ServiceTypeEnum.Exchange:
                    row.IsServiceLicenseAssigned = userData.HasExchangeLicense;
                    row.ServiceLastActivityDate = userData.ExchangeLastActivityDate;
                    row.ServiceLicenseAssignDate = userData.ExchangeLicenseAssignDate;
                    row.ServiceUnusedForNumberOfDays = getNumberOfInactiveDaysForService(userData.ExchangeLastActivityDate);
                    break;
                case Microsoft365ServiceTypeEnum.OneDrive:
                    row.IsServiceLicenseAssigned = userData.HasOneDriveLicense;
                    row.ServiceLastActivityDate = userData.OneDriveLastActivityDate;
                    row.ServiceLicenseAssignDate = userData.OneDriveLicenseAssignDate;
                    row.ServiceUnusedForNumberOfDays = getNumberOfInactiveDaysForService(userData.OneDriveLastActivityDate);
                    break;
                case Microsoft365ServiceTypeEnum.SharePoint:
                    row.IsServiceLicenseAssigned = userData.HasSharePointLicense;
                    row.ServiceLastActivityDate = userData.SharePointLastActivityDate;
                    row.ServiceLicenseAssignDate = userData.SharePointLicenseAssignDate;
                    row.ServiceUnusedForNumberOfDays = getNumberOfInactiveDaysForService(userData.SharePointLastActivityDate);
                    break;
                case Microsoft365ServiceTypeEnum.MicrosoftTeams:
                    row.IsServiceLicenseAssigned = userData.HasTeamsLicense;
                    row.ServiceLastActivityDate = userData.TeamsLastActivityDate;
                    row.ServiceLicenseAssignDate = userData.TeamsLicenseAssignDate;
                    row.ServiceUnusedForNumberOfDays = getNumberOfInactiveDaysForService(userData.TeamsLastActivityDate);
                    break;
                case Microsoft365ServiceTypeEnum.SkypeForBusiness:
                    row.IsServiceLicenseAssigned = userData.HasSkypeForBusinessLicense;
                    row.ServiceLastActivityDate = userData.SkypeForBusinessLastActivityDate;
                    row.ServiceLicenseAssignDate = userData.SkypeForBusinessLicenseAssignDate;
                    row.ServiceUnusedForNumberOfDays = getNumberOfInactiveDaysForService(userData.SkypeForBusinessLastActivityDate);
                    break;
                case Microsoft365ServiceTypeEnum.Yammer:
                    row.IsServiceLicenseAssigned = userData.HasYammerLicense;
                    row.ServiceLastActivityDate = userData.YammerLastActivityDate;
                    row.ServiceLicenseAssignDate = userData.YammerLicenseAssignDate;
                    row.ServiceUnusedForNumberOfDays = getNumberOfInactiveDaysForService(userData.YammerLastActivityDate);
                    break;
                default:
                    // Reached only for an enum member that has no case above.
                    throw new ArgumentOutOfRangeException(nameof(serviceType), serviceType, null);
            }
        }

        // Returns text so the same column can hold either a day count or "Unused".
        private string getNumberOfInactiveDaysForService(DateTime? lastActivityDate)
        {
            if (lastActivityDate.HasValue == false)
            {
                return "Unused";
            }

            // Whole days since the last activity, measured against the current UTC time and
            // truncated toward zero. Activity 2 days 20 hours ago gives 2.83 days, shown as "2"; a
            // date later than now gives zero or a negative count.
            return ((int)(DateTime.UtcNow - lastActivityDate.Value).TotalDays).ToString();
        }
    }
}
