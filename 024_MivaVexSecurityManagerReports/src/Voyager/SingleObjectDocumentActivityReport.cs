/*
 * Single-object document activity report. It reuses the base loading, and for each mapped range it
 * fills in the top documents through SetupTopVisitedObjects, using a one-entry site map built from
 * the site the base class chose.
 */
using AutoMapper;
using MivaVex.Point.Voyager;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.Voyager;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Business.Services.Implementations;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    [ReportDescriptor(ReportTypeEnum.DocumentActivitySingleObject, "Analytics - Document Activity", "")]
    public class SingleObjectDocumentActivityReport : SingleObjectActivityReportBase<SingleObjectDocumentActivityViewModel>
    {
        public SingleObjectDocumentActivityReport(
            IVoyagerServiceClientFactory voyagerServiceClientFactory,
            ITenantRepository tenantRepository,
            IVoyagerReportMultiplexingService multiplexor,
            ISitesRepository sitesRepository,
            ISharePointObjectsRepository sharePointObjectsRepository,
            IMapper mapper
        ) : base(voyagerServiceClientFactory, multiplexor, tenantRepository, sitesRepository, sharePointObjectsRepository, mapper)
        {
        }

        protected override async Task<SingleObjectDocumentActivityViewModel> mapData(SingleObjectActivityReportResult result)
        {
            // This is read again for each range mapped; First() throws if no tenant is selected,
            // whereas the base load used FirstOrDefault.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).First();
            var data = await base.mapData(result);

            // SiteGuid and SiteDbId are already set here because the base assigns them before
            // calling mapData, and the map holds only that one site.
            await SetupTopVisitedObjects(SharePointObjectsRepository, data.TopDocuments, tenantId,
                new Dictionary<Guid, int>() { { SiteGuid, SiteDbId } });

            return data;
        }
    }
}
