/*
 * Single-object site activity report that relies entirely on the base class for loading and
 * mapping. With no mapData override, each range is a plain AutoMapper conversion with no further
 * lookups.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Business.Models.Voyager;
using AutoMapper;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.Point.Voyager;
using MivaVex.SecurityManager.Business.Services.Implementations;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    /// <summary>
    /// Registered under SiteActivitySingleObject; its filters are the three that the base
    /// constructor registers.
    /// </summary>
    [ReportDescriptor(ReportTypeEnum.SiteActivitySingleObject, "Analytics - Site Activity", "")]
    public class SingleObjectSiteActivityReport : SingleObjectActivityReportBase<SingleObjectSiteActivityViewModel>
    {
        public SingleObjectSiteActivityReport(
            IVoyagerServiceClientFactory voyagerServiceClientFactory,
            ITenantRepository tenantRepository,
            IVoyagerReportMultiplexingService multiplexor,
            ISitesRepository sitesRepository,
            ISharePointObjectsRepository sharePointObjectsRepository,
            IMapper mapper
        ) : base(voyagerServiceClientFactory, multiplexor, tenantRepository, sitesRepository, sharePointObjectsRepository, mapper)
        {
            // Assigns the same control type the base constructor already set, so the value stays
            // AnalyticsSiteActivity.
            ReportSettings.ControlType = ReportControlTypeEnum.AnalyticsSiteActivity;
        }
    }
}
