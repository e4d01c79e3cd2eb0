/*
 * Supplies the user-activity part of the SharePoint analytics dashboard. The base class calls the
 * overridden hook with a date range, Voyager site ids and site infos. The hook fetches the
 * dashboard figures from Voyager, maps them to the view model and fills in details for the top
 * users. It then sets the share of site members who visited. The percentage helper is public and
 * static, so it can also be called without a report instance.
 */
using AutoMapper;
using MivaVex.Point.Voyager;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.Voyager;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Linq.Dynamic.Core;

namespace MivaVex.SecurityManager.Reports.Voyager
{

    [ReportDescriptor(ReportTypeEnum.UserActivityDashboard, "User Activity Dashboard", "")]
    public class UserActivityDashboardReport : SpAnalyticsDashboardSubReportBase<UserActivityDashboardViewModel>
    {
        /// <summary>
        /// Used only to fill in top-user details, together with the tenant service.
        /// </summary>
        private readonly IPrincipalService _principalService;
        private readonly ITenantService _tenantService;

        public UserActivityDashboardReport(IVoyagerServiceClientFactory voyagerServiceClientFactory,
            ITenantRepository tenantRepository, ISitesRepository sitesRepository, IPrincipalService principalService, ITenantService tenantService, IMapper mapper)
            : base(voyagerServiceClientFactory, tenantRepository, sitesRepository, mapper)
        {
            _principalService = principalService;
            _tenantService = tenantService;
        }

        /// <summary>
        /// Overrides the base hook. The Voyager site ids go to the analytics service, while the
        /// site infos give the database ids used for the member lookup.
        /// </summary>
        protected override async Task<UserActivityDashboardViewModel> GetSubReportData(DateTime startDate, DateTime endDate, IEnumerable<string> voyagerSiteIds, List<SiteInfo> sites)
        {
            // First() throws when no tenant value is set.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).First();
            var dbIds = sites.Select(x => x.DatabaseId).ToList();
            var voyagerServiceClient = createVoyagerServiceClient();
            var voyagerData = await voyagerServiceClient.GetUserActivityDashboardReport(startDate, endDate, voyagerSiteIds);
            // Mapper comes from the base class and is given the mapper passed to the constructor.
            var data = Mapper.Map<UserActivityDashboardResult, UserActivityDashboardViewModel>(voyagerData.Result);
            await SetupUserDetails(_tenantService, _principalService, data.TopUsers, tenantId);
            data.UserActivityPercentage = await CalculateUserActivityPercentage(SitesRepository, tenantId, dbIds,
                data.UniqueVisitorsCount, _cancellationToken);
            return data;
        }

        /// <summary>
        /// Returns a value from 0 to 100 and stays at 100 once visitors outnumber members. The
        /// repository is queried only when there is at least one visitor.
        /// </summary>
        public static async Task<double> CalculateUserActivityPercentage(
            ISitesRepository siteRepo, int tenantId, List<int> siteDbIds, int uniqueVisitorsCount,
            CancellationToken cancellationToken)
        {

            //Store the computed percentage
            double percentage;

            //Check if any activity has been recorded
            if (uniqueVisitorsCount == 0)
            {
                // Returns before the repository call, so zero visitors costs no member lookup.
                return 0;
            }

            //Get the number of users for the active sites
            var siteMembers = await siteRepo.GetSiteMembers(tenantId, siteDbIds, cancellationToken);

            //Find the total number of members for all the sites included in the report
            //Make sure we do not count duplicates
            var memberCount = siteMembers.SelectMany(x => x.Value).Distinct().Count();

            // Example: 3 unique visitors, with members {a, b} on one site and {b, c, d} on
            // another, gives 4 distinct members and 3 / 4 = 0.75.
            percentage = (double)uniqueVisitorsCount / memberCount;

            // Visitors can outnumber members, for example visitors from outside these sites. The
            // ratio is capped so the result never goes above 100.
            if (percentage > 1)
            {
                percentage = 1;
            }

            // Scales the ratio to a percentage, so 0.75 becomes 75.
            return percentage * 100;
        }
    }
}
