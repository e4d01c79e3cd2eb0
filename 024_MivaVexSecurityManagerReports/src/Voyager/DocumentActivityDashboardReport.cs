/*
 * Builds the document activity dashboard. It reads the tenant from the current filters, asks the
 * Voyager client for the document activity report over the given dates and sites, and maps the
 * reply into the view model with AutoMapper. It then passes the mapped top visitors and top
 * documents, with the tenant id, to the base class helpers before returning the model. Both
 * helpers run after mapping, one after the other, because the lists they receive only exist once
 * the view model is built.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.SharePoint;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Models.Voyager;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.Point.Voyager;


namespace MivaVex.SecurityManager.Reports.Voyager
{
    [ReportDescriptor(ReportTypeEnum.DocumentActivity, "Document Activity", "")]
    public class DocumentActivityDashboardReport : SpAnalyticsDashboardSubReportBase<DocumentActivityDashboardViewModel>
    {
        private readonly ITenantService _tenantService;
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        private readonly IPrincipalService _principalService;

        public DocumentActivityDashboardReport(
            IVoyagerServiceClientFactory voyagerServiceClientFactory,
            ITenantRepository tenantRepository,
            ISitesRepository sitesRepository,
            ISharePointObjectsRepository sharePointObjectsRepository,
            IPrincipalService principalService,
            ITenantService tenantService,
            IMapper mapper
            ) : base(voyagerServiceClientFactory, tenantRepository, sitesRepository, mapper)
        {
            _tenantService = tenantService;
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _principalService = principalService;
        }

        protected override async Task<DocumentActivityDashboardViewModel> GetSubReportData(
            DateTime startDate, DateTime endDate, IEnumerable<string> voyagerSiteIds,
            List<SiteInfo> sites)
        {
            // First() throws when the tenants filter holds no value, so a tenant must be selected
            // before this runs.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).First();
            var client = createVoyagerServiceClient();

            var res = await client.GetDocumentActivityDashboardReport(startDate, endDate, voyagerSiteIds);

            // Mapping res.Result is the only step that creates vm, so every later step reads from
            // the mapped model.
            var vm = Mapper.Map<MivaVex.Point.Voyager.DocumentActivityDashboardReport,
                DocumentActivityDashboardViewModel>(res.Result);

            // ToList() hands the helper a new list, so adding or removing entries there leaves
            // vm.TopVisitors as it was.
            await SetupUserDetails(_tenantService, _principalService, vm.TopVisitors.ToList(), tenantId);
            await SetupTopVisitedObjects(_sharePointObjectsRepository, vm.TopDocuments, tenantId, SitesDbIdsBySiteGuid);

            return vm;
        }
    }
}
