/*
 * Builds the users dashboard card for one tenant. It reads the tenant id from the tenant filter
 * and limits the user list to the current user's subordinates. One pass over non-deleted users
 * then fills the counters. The checks are independent, so a single user can add to the external,
 * blocked, administrator, new and inactive counts at once.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Models.CustomModels.Dashboard;

namespace MivaVex.SecurityManager.Reports.Dashboard
{
    [ReportDescriptor(ReportTypeEnum.DashboardUsers, "Dashboard Users Report")]
    public class DashboardUsers : ReportBase<DashboardUsersViewModel, DashboardUsersViewModel>
    {
        private readonly IPrincipalRepository _principalRepository;
        public DashboardUsers(ITenantRepository tenantRepository, IPrincipalRepository principalRepository) : base(tenantRepository)
        {
            _principalRepository = principalRepository;
            ReportSettings.ControlType = ReportControlTypeEnum.DashboardCard;
        }
        protected override async Task<DashboardUsersViewModel> loadDataInternal()
        {
            // With no tenant filter value, FirstOrDefault gives 0 and the query runs for tenant id
            // 0.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var currentUserSubordinates = _securityContext.GetSubordinates(tenantId);
            var users = await _principalRepository.GetAllUsersDetails(tenantId, currentUserSubordinates, _cancellationToken, true);
            
            var dashboardUsers = new DashboardUsersViewModel();
            foreach (var userDetails in users)
            {
                // Deleted users are left out of every counter, including TotalUsersCount.
                if (userDetails.IsDeleted)
                {
                    continue;
                }
                if (userDetails.IsExternalUser)
                {
                    dashboardUsers.ExternalUsersCount++;
                }

                // The explicit comparison counts only a value of false as blocked.
                if (userDetails.AccountEnabled==false)
                {
                    dashboardUsers.SignInBlockedCount++;
                }

                // A null Roles value is treated as not an administrator.
                if ((userDetails.Roles?.Contains("Administrator")) ?? false)
                {
                    dashboardUsers.AdministratorCount++;
                }

                dashboardUsers.TotalUsersCount++;
                handleNewUsers(userDetails, dashboardUsers);
                handleInactiveUsers(userDetails, dashboardUsers);
            }

            return dashboardUsers;
        }

        /// <summary>
        /// A dashboard card has no grid columns, so an empty list is returned.
        /// </summary>
        protected override List<ColumnDefinition> generateReportColumnDefinitions(Type dataType = null)
        {
            return new List<ColumnDefinition>();
        }

        /// <summary>
        /// Uses the same fixed 30-day UTC window as new sites. A missing CreatedOn becomes
        /// MinValue, so such a user is never counted as new.
        /// </summary>
        private void handleNewUsers(UserInfo userDetails, DashboardUsersViewModel dashboardUsers)
        {
            var accountCreationTime = userDetails.CreatedOn.GetValueOrDefault(DateTime.MinValue);
            if (accountCreationTime <= DateTime.UtcNow.AddDays(-30)) //last 30 days
            {
                return;
            }

            dashboardUsers.TotalNewUsersCount++;
            dashboardUsers.AddNewUserToTrend(accountCreationTime);

        }

        /// <summary>
        /// A user is inactive when the last login is more than 30 days before UTC now. A user who
        /// never logged in becomes MinValue and counts as inactive; a login exactly at the 30-day
        /// mark still counts as active. This window is fixed and does not use the license
        /// inactivity setting.
        /// </summary>
        private void handleInactiveUsers(UserInfo userDetails, DashboardUsersViewModel dashboardUsers)
        {
            if (userDetails.LastLoggedIn.GetValueOrDefault(DateTime.MinValue) >= DateTime.UtcNow.AddDays(-30)) 
            {
                return;
            }

            dashboardUsers.InactiveUsersCount++;

        }

    }
}
