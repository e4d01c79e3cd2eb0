/*
 * Adds a user activity percentage and user details to the shared single-object activity view
 * model. It reads the site-collection and tenant filters, lets the base class build the model from
 * the result, and then computes the percentage with the user activity dashboard helper. That
 * helper takes the tenant, the selected sites and the result's unique visitor count. Finally it
 * fills in details for the model's top users.
 */
using AutoMapper;
using System;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.Voyager;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Business.Services.Implementations;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.Point.Voyager;
using MivaVex.SecurityManager.Base.BaseModels.BaseDashboardModels;
using MivaVex.SecurityManager.Base.Reports;

namespace MivaVex.SecurityManager.Reports.Voyager;

[ReportDescriptor(ReportTypeEnum.SingleObjectUserActivityReport, "Analytics - User Activity")]
public class SingleObjectUserActivityReport : SingleObjectActivityReportBase<SingleObjectUserActivityViewModel>
{
    private readonly ITenantService _tenantService;
    private readonly IPrincipalService _principalService;

    public SingleObjectUserActivityReport(
        IVoyagerServiceClientFactory voyagerServiceClientFactory,
        ITenantRepository tenantRepository,
        IVoyagerReportMultiplexingService multiplexor,
        ISitesRepository sitesRepository,
        ISharePointObjectsRepository sharePointObjectsRepository,
        ITenantService tenantService,
        IPrincipalService principalService,
        IMapper mapper) : base(voyagerServiceClientFactory, multiplexor, tenantRepository, sitesRepository, sharePointObjectsRepository, mapper)
    {
        _tenantService = tenantService;
        _principalService = principalService;
    }

    protected override async Task<SingleObjectUserActivityViewModel> mapData(SingleObjectActivityReportResult result)
    {
        var siteIds = _currentFilters.GetFilterValue<int>(BuiltinFilters.SiteCollectionsFilter);
        // First() requires at least one tenant in the filter and throws if it is empty; only the
        // first tenant is used when several are selected.
        var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).First();

        var res = await base.mapData(result);

        var usersPercentage = await UserActivityDashboardReport.CalculateUserActivityPercentage(SitesRepository, tenantId, siteIds, result.UniqueVisitorsCount, _cancellationToken);
        // The percentage is kept to two decimals, so 37.4567 is stored as 37.46.
        res.UserActivityPercentage = Math.Round(usersPercentage, 2);

        // This must run after base.mapData, because it works on the TopUsers collection of the
        // model that call returns.
        await SetupUserDetails(_tenantService, _principalService, res.TopUsers, tenantId);

        return res;
    }
}
