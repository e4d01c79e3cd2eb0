using MivaVex.Point.Voyager;
using MivaVex.Point.Voyager.Dtos;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Services.Factories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    /// <summary>
    /// Base for the adoption reports. It sends the analytics service the licensed users the
    /// current user may see (username to department, narrowed to the selected departments) and
    /// loads the adoption dashboard data for the selected dates.
    /// </summary>
    public abstract class AdoptionReportBase<TViewModel, TReportData> : VoyagerReportBase<TViewModel, TReportData>
        where TViewModel : class
    {
        /// <summary>
        /// Department shown for licensed users that have none.
        /// </summary>
        protected const string NoDepartment = "";

        private readonly ILicensesRepository _licensesRepository;
        private readonly IPrincipalRepository _principalRepository;

        /// <summary>
        /// Username (case-insensitive) to department of every user sent to the service; filled by
        /// loadAdoptionData.
        /// </summary>
        protected Dictionary<string, string> _departmentsByUsername = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        protected AdoptionReportBase(IVoyagerServiceClientFactory voyagerServiceClientFactory, ILicensesRepository licensesRepository, IPrincipalRepository principalRepository, ITenantRepository tenantRepository)
            : base(voyagerServiceClientFactory, tenantRepository)
        {
            _licensesRepository = licensesRepository;
            _principalRepository = principalRepository;
            registerFilter(BuiltinFilters.AnalyticsDateFilter);
            registerFilter(BuiltinFilters.AnalyticsDepartmentFilter);
        }

        /// <summary>
        /// Fills _departmentsByUsername and _principalInfosByUsername as side effects.
        /// </summary>
        protected async Task<AdoptionDashboardReportData> loadAdoptionData()
        {
            IVoyagerServiceClient client = createVoyagerServiceClient();
            var dateFilter = getAnalyticsDateFilterValue();
            // Only the first selected tenant is used; First throws if the tenant filter holds no
            // value.
            int tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter, false).First();
            FilterValue<string> departments = _currentFilters.GetFilterValue<string>(BuiltinFilters.AnalyticsDepartmentFilter, false);
            var selectedDepartments = departments.IsAllSelected ? null : new HashSet<string>(departments, StringComparer.OrdinalIgnoreCase);

            // A user counts as licensed when a SharePoint, Teams or Skype for Business licence is
            // assigned, the workloads the adoption indexes measure.
            var licensedPrincipalIds = new HashSet<int>((await _licensesRepository.GetLicensesUsageByServiceOnTenant(tenantId, _cancellationToken))
                .Where(x => x.IsDeleted != true && (x.HasSharePointLicense || x.HasTeamsLicense || x.HasSkypeForBusinessLicense))
                .Select(x => x.PrincipalId));

            // Restricted to the current user's subordinates, so no one outside them is sent.
            var subordinates = _securityContext.GetSubordinates(tenantId);
            foreach (var user in await _principalRepository.GetAllUsersDetails(tenantId, subordinates, _cancellationToken, false))
            {
                if (!licensedPrincipalIds.Contains(user.PrincipalID) || string.IsNullOrEmpty(user.Name))
                    continue;

                var department = user.Department ?? NoDepartment;
                if (selectedDepartments != null && !selectedDepartments.Contains(department))
                    continue;

                _departmentsByUsername[user.Name] = department;
                _principalInfosByUsername[user.Name] = user;
            }

            var report = await client.GetAdoptionDashboardReport(new AdoptionDashboardReportParams
            {
                StartDate = dateFilter.From,
                EndDate = dateFilter.To,
                UsersWithLicense = _departmentsByUsername.ToDictionary(x => x.Key, x => x.Value),
                SecurityTrimmingEnabled = !_securityContext.GetBasePermissions(tenantId).HasGlobalReadAccess
            });

            return report.Result;
        }

        /// <summary>
        /// Usage data of the users sent to the service only, keyed by username.
        /// </summary>
        protected IEnumerable<KeyValuePair<string, UserUsageData>> getKnownUsersUsage(AdoptionDashboardReportData data)
        {
            return (data?.UserUsageData ?? new Dictionary<string, UserUsageData>()).Where(x => _departmentsByUsername.ContainsKey(x.Key));
        }

        protected static int toIndex(double value)
        {
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }
    }
}
