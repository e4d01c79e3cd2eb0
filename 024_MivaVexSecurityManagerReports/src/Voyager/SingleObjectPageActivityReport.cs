/*
 * Single-object page activity report. After the base AutoMapper mapping of each range, it passes
 * the mapped top pages, the tenant id and a map from the chosen site's GUID to its database id to
 * SetupTopVisitedObjects.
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
    [ReportDescriptor(ReportTypeEnum.PageActivitySingleObject, "Analytics - Page Activity", "")]
    public class SingleObjectPageActivityReport : SingleObjectActivityReportBase<SingleObjectPageActivityViewModel>
    {
        public SingleObjectPageActivityReport(
            IVoyagerServiceClientFactory voyagerServiceClientFactory,
            ITenantRepository tenantRepository,
            IVoyagerReportMultiplexingService multiplexor,
            ISitesRepository sitesRepository,
            ISharePointObjectsRepository sharePointObjectsRepository,
            IMapper mapper
        ) : base(voyagerServiceClientFactory, multiplexor, tenantRepository, sitesRepository, sharePointObjectsRepository, mapper)
        {
        }


        protected override async Task<SingleObjectPageActivityViewModel> mapData(SingleObjectActivityReportResult result)
        {
            // First() throws on an empty tenants filter, unlike the base load's FirstOrDefault,
            // which falls back to 0.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).First();
            var data = await base.mapData(result);

            // The dictionary has one entry, the site the base load picked and stored before
            // mapData ran; this step runs once for the 30-day result and once for the 7-day
            // result.
            await SetupTopVisitedObjects(SharePointObjectsRepository, data.TopPages, tenantId,
                new Dictionary<Guid, int>() { { SiteGuid, SiteDbId } });

            return data;
        }
    }
}
