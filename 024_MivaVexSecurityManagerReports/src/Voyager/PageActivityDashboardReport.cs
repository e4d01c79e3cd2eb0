/*
 * Builds the page activity dashboard with a single follow-up step. It takes the tenant from the
 * filters, requests the page activity report for the dates and Voyager site ids, and maps the
 * reply to the view model. It then hands vm.TopPages, the tenant id and SitesDbIdsBySiteGuid to
 * SetupTopVisitedObjects.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.Voyager;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.Point.Voyager;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    [ReportDescriptor(ReportTypeEnum.PageActivity, "Page Activity", "")]
    public class PageActivityDashboardReport : SpAnalyticsDashboardSubReportBase<PageActivityDashboardViewModel>
    {
        /// <summary>
        /// This is the only dependency beyond those the base constructor takes, and it is used for
        /// the top pages step.
        /// </summary>
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;

        public PageActivityDashboardReport(
            IVoyagerServiceClientFactory voyagerServiceClientFactory,
            ITenantRepository tenantRepository,
            ISitesRepository sitesRepository,
            ISharePointObjectsRepository sharePointObjectsRepository,
            IMapper mapper
            ) : base(voyagerServiceClientFactory, tenantRepository, sitesRepository, mapper)
        {
            _sharePointObjectsRepository = sharePointObjectsRepository;
        }

        protected override async Task<PageActivityDashboardViewModel> GetSubReportData(
            DateTime startDate, DateTime endDate, IEnumerable<string> voyagerSiteIds,
            List<SiteInfo> sites)
        {
            // First() throws if the tenants filter is empty, since it has nothing to return.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).First();
            var client = createVoyagerServiceClient();

            var res = await client.GetPageActivityDashboardReport(startDate, endDate, voyagerSiteIds);

            var vm = Mapper.Map<MivaVex.Point.Voyager.PageActivityDashboardReport, PageActivityDashboardViewModel>(res.Result);

            // This runs after mapping because TopPages only exists on the mapped view model;
            // unlike the document dashboard, no user details step follows.
            await SetupTopVisitedObjects(_sharePointObjectsRepository, vm.TopPages, tenantId, SitesDbIdsBySiteGuid);

            return vm;
        }
    }
}
