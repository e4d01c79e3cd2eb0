/*
 * Builds the site activity dashboard sub-report for a date range and a set of Voyager site ids. It
 * fetches the report from the Voyager client and maps its result into the view model. It then
 * stamps each site activity with its database id, found from the site's GUID in the supplied site
 * list. It also records whether exactly one site was requested.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Models.Voyager;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.Point.Voyager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Voyager;

[ReportDescriptor(ReportTypeEnum.SiteActivityDashboardReport, "Site Activity Dashboard")]
internal class SiteActivityDashboardReport : SpAnalyticsDashboardSubReportBase<SiteActivityDashboardViewModel>
{
    public SiteActivityDashboardReport(
        IVoyagerServiceClientFactory voyagerServiceClientFactory,
        ITenantRepository tenantRepository,
        ISitesRepository sitesRepository,
        IMapper mapper) : base(voyagerServiceClientFactory, tenantRepository, sitesRepository, mapper)
    {
    }

    protected override async Task<SiteActivityDashboardViewModel> GetSubReportData(DateTime startDate, DateTime endDate, IEnumerable<string> voyagerSiteIds, List<SiteInfo> sites)
    {
        // GUID strings are compared case-insensitively, so a SiteId returned in different casing
        // still finds its database id; duplicate GUIDs in sites make ToDictionary throw.
        var sitesDict = sites.ToDictionary(x => x.Guid.ToString(), x => x.DatabaseId, StringComparer.OrdinalIgnoreCase);

        // The ids are materialized once, so the list sent to the service and the count used for
        // IsSingleSelection come from the same sequence.
        var siteIds = voyagerSiteIds.ToList();
        var report = await createVoyagerServiceClient().GetSiteActivityDashboardReport(startDate, endDate, siteIds);

        var viewModel = Mapper.Map<SiteActivityDashboardResult, SiteActivityDashboardViewModel>(report.Result);
        // The indexer throws KeyNotFoundException if the report returns a SiteId that is not in
        // the supplied sites.
        viewModel.SiteActivities.ForEach(x => { x.SiteDbId = sitesDict[x.SiteId]; });

        viewModel.IsSingleSelection = siteIds.Count == 1;
        return viewModel;
    }
}
