/*
 * Base for reports about one SharePoint object. loadDataInternal narrows the selected site
 * collections to those the user may see, takes the first, and resolves its GUID and the chosen
 * object's GUID. It then sends one request covering the last 30 days, with the last 7 days as a
 * sub-range. Both halves of the reply go through mapData, whose overrides may use SiteDbId and
 * SiteGuid because these are set before any mapping starts. setReportStateAfterLoad decides the
 * state from the 30-day result alone.
 */
using AutoMapper;
using MivaVex.Point.Voyager;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Models.Voyager;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Business.Services.Implementations;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    /// <summary>
    /// Holds common functionality for single object reports, files that have this class
    /// as a base concern reports whose filter allow to chose only a single object to
    /// query the Voyager server's data.
    /// </summary>
    /// <typeparam name="TViewModel"></typeparam>
    public abstract class SingleObjectActivityReportBase<TViewModel>
        : VoyagerReportBase<TViewModel, AnalyticsMultiDateRangeViewModel<TViewModel>> where TViewModel : class, ISpAnalyticsSingleObjectSubReportViewModel
    {
        protected IVoyagerReportMultiplexingService Multiplexor { get; }
        protected ISitesRepository SitesRepository { get; }
        protected ISharePointObjectsRepository SharePointObjectsRepository { get; }
        protected IMapper Mapper { get; }
        /// <summary>
        /// This is set in loadDataInternal, not in the constructor, so it and SiteGuid hold default
        /// values until data loading has run.
        /// </summary>
        protected int SiteDbId { get; private set; }
        protected Guid SiteGuid { get; private set; }

        protected SingleObjectActivityReportBase(
            IVoyagerServiceClientFactory voyagerServiceClientFactory,
            IVoyagerReportMultiplexingService multiplexor,
            ITenantRepository tenantRepository,
            ISitesRepository sitesRepository,
            ISharePointObjectsRepository sharePointObjectsRepository,
            IMapper mapper
        ) : base(voyagerServiceClientFactory, tenantRepository)
        {
            Multiplexor = multiplexor;
            SitesRepository = sitesRepository;
            SharePointObjectsRepository = sharePointObjectsRepository;
            Mapper = mapper;

            // Every derived report starts with this control type; a derived constructor may assign
            // it again after this runs.
            ReportSettings.ControlType = ReportControlTypeEnum.AnalyticsSiteActivity;

            // These are the three filters loadDataInternal reads: tenant, site collections and the
            // single object.
            registerFilter(BuiltinFilters.TenantsFilter);
            registerFilter(BuiltinFilters.SiteCollectionsFilter);
            registerFilter(BuiltinFilters.SharePointObjectsFilter);
        }

        protected override ReportStateEnum setReportStateAfterLoad()
        {
            // The 7-day result is not checked, so an empty 7-day range alone still yields Success.
            if (GeneratedData.Last30Days.IsEmpty)
            {
                return ReportStateEnum.NoDataToDisplay;
            }
            else
            {
                return ReportStateEnum.Success;
            }
        }

        protected override async Task<AnalyticsMultiDateRangeViewModel<TViewModel>> loadDataInternal()
        {
            var siteDbIds = _currentFilters.GetFilterValue<int>(BuiltinFilters.SiteCollectionsFilter);
            var spObjectDbId = _currentFilters.GetFilterValue<int>(BuiltinFilters.SharePointObjectsFilter);
            // FirstOrDefault gives 0 when no tenant is selected, and the permission lookup then
            // runs with that 0.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            PointUserSitePermissions sitePermissions = _securityContext.GetSitePermissions(tenantId)
                .IntersectWith(siteDbIds);

            // Stops the load before any Voyager call when the user may see none of the selected
            // site collections.
            if (!sitePermissions.DatabaseIdsWithPermissions.Any())
            {
                throw new UnauthorizedAccessException("The user does not have permissions to view data for this site");
            }

            // Only the first permitted site is used: with permitted ids listed as 12, 40, the
            // report covers site 12 alone.
            SiteDbId = sitePermissions.DatabaseIdsWithPermissions.First();
            SiteGuid = (await SitesRepository.GetConnectedSiteCollectionByDbId(SiteDbId, _cancellationToken)).Guid;

            // First() throws if the repository returns no object for the selected id.
            var so = (await SharePointObjectsRepository.GetSharePointObjectByIdAsync(spObjectDbId,
                _cancellationToken)).First();

            var objectId = so.SPGuid;
            var last30DaysRange = getAnalyticsDateFilterValue(DatePeriodEnum.Last30Days);
            // Holds a full range, and both its From and To become the sub-range bounds below.
            var last7DaysStart = getAnalyticsDateFilterValue(DatePeriodEnum.Last7Days);
            var client = createVoyagerServiceClient();

            var reportParameters = new SingleObjectActivityReportParams()
            {
                ObjectId = objectId.ToString(),
                SiteId = SiteGuid.ToString(),
                StartDate = last30DaysRange.From,
                EndDate = last30DaysRange.To,
                SubRangeStart = last7DaysStart.From,
                SubRangeEnd = last7DaysStart.To,
                ObjectType = getObjectType(so)
            };

            // One call returns both ranges: the 30-day result in res and the 7-day result in
            // res.SubRangeResult.
            var serverReports = await Multiplexor.GetSingleObjectActivity(client, reportParameters);
            var res = serverReports.Result;

            // The two mapData calls run one after the other, 30-day first, so any lookups an
            // override makes happen once per range.
            var multiRangeResult = new AnalyticsMultiDateRangeViewModel<TViewModel>()
            {
                Last30Days = await this.mapData(res),
                Last7Days = await this.mapData(res.SubRangeResult),
            };

            return multiRangeResult;
        }

        /// <summary>
        /// The default mapping is a plain AutoMapper conversion wrapped in a completed task;
        /// overrides await it and then add to the result.
        /// </summary>
        protected virtual Task<TViewModel> mapData(SingleObjectActivityReportResult result)
        {
            var mappingResult = Mapper.Map<SingleObjectActivityReportResult, TViewModel>(result);
            return Task.FromResult(mappingResult);
        }
    }
}
