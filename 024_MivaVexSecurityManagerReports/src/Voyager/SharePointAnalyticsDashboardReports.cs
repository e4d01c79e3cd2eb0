/*
 * Declares the SharePoint activity report as a dashboard that registers a site-collection filter
 * and an analytics-date filter but loads no data of its own. Its load step returns an already
 * completed task that holds an empty data object, and both generic type arguments are empty
 * classes.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Request;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Models.Voyager;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Business.Services.Implementations;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Threading.Tasks;
using System.Linq.Dynamic.Core;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    /// <summary>
    /// Binds the class to the SharePointAnalytics report type and gives it a display name, a
    /// resource key for its description and the Tenant tag.
    /// </summary>
    [ReportDescriptor(ReportTypeEnum.SharePointAnalytics, "SharePoint Activity", "$Resources:Business,Reports.ReportDescription.SharepointAnalyticsDashboardDetailsDescription", ReportTagEnum.Tenant)]
    public class SharePointAnalyticsDashboardReport : VoyagerReportBase<SharePointAnalyticsDashboardViewModel, SharePointAnalyticsDashboardReportData>
    {

        public SharePointAnalyticsDashboardReport(IVoyagerServiceClientFactory voyagerServiceClientFactory,
            ITenantRepository tenantRepository) : base(voyagerServiceClientFactory, tenantRepository)
        {
            ReportSettings.ControlType = ReportControlTypeEnum.Dashboard;
            // Site collections are registered before the analytics date, and registration runs
            // after the control type is set.
            registerFilter(BuiltinFilters.SiteCollectionsFilter);
            registerFilter(BuiltinFilters.AnalyticsDateFilter);
        }

        protected override Task<SharePointAnalyticsDashboardReportData> loadDataInternal()
        {
            // Makes no service or repository call and does not await, so the result is ready at
            // once and always empty.
            return Task.FromResult<SharePointAnalyticsDashboardReportData>(new SharePointAnalyticsDashboardReportData());
        }
    }

    /// <summary>
    /// Has no members and only fills the view-model type argument of the base class.
    /// </summary>
    public class SharePointAnalyticsDashboardViewModel
    {

    }

    /// <summary>
    /// Has no members either, so the data handed on by this report carries no values.
    /// </summary>
    public class SharePointAnalyticsDashboardReportData
    {

    }
}
