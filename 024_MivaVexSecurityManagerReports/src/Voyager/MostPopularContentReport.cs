using MivaVex.Point.Voyager;
using MivaVex.Point.Voyager.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.SecurityManager.Reports.Voyager.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    /// <summary>
    /// The most visited content of the sites the user may see, one row per item with its hits and
    /// unique visitors, most hits first. With an object selected, only the content below that
    /// object is ranked.
    /// </summary>
    [ReportDescriptor(ReportTypeEnum.MostPopularContent, "Most Popular Content", "$Resources:Business,Reports.ReportDescription.MostPopularContentDetailsDescription",
        ReportTags = new ReportTagEnum[] { ReportTagEnum.Analytics })]
    public class MostPopularContentReport : VoyagerReportBase<PopularContentRowViewModel, IEnumerable<PopularContentRowViewModel>>
    {
        private readonly ISitesRepository _sitesRepository;
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;

        public MostPopularContentReport(
            ISitesRepository sitesRepository,
            ISharePointObjectsRepository sharePointObjectsRepository,
            IVoyagerServiceClientFactory voyagerServiceClientFactory,
            ITenantRepository tenantRepository)
            : base(voyagerServiceClientFactory, tenantRepository)
        {
            _sitesRepository = sitesRepository;
            _sharePointObjectsRepository = sharePointObjectsRepository;
            ReportSettings.ControlType = ReportControlTypeEnum.Grid;

            registerFilter(BuiltinFilters.AnalyticsDateFilter);
            registerFilter(BuiltinFilters.TenantsFilter);
            registerFilter(BuiltinFilters.SiteCollectionsFilter);
            registerFilter(BuiltinFilters.AnalyticsContentTypeFilter);
        }

        protected override async Task<IEnumerable<PopularContentRowViewModel>> loadDataInternal()
        {
            var client = createVoyagerServiceClient();
            var dateFilter = getAnalyticsDateFilterValue();

            // Only the first selected tenant is used; an empty tenant filter makes First throw.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).First();
            var selectedSiteIds = _currentFilters.GetFilterValue<int>(BuiltinFilters.SiteCollectionsFilter);
            var selectedSharePointObjectIds = _currentFilters.GetFilterValue<int>(BuiltinFilters.SharePointObjectsFilter, false);
            // Without a content type selected, documents are ranked.
            var contentType = _currentFilters.GetFilterValue<ObjectTypeEnum>(BuiltinFilters.AnalyticsContentTypeFilter, false).DefaultIfEmpty(ObjectTypeEnum.Document).First();

            // Only sites the user has permission on are sent to the analytics service.
            var authorizedSites = _securityContext.GetSitePermissions(tenantId).IntersectWith(selectedSiteIds);
            // When two sites share a Guid, the first is kept, so ToDictionary cannot throw on a
            // duplicate key.
            var sitesByGuid = (await _sitesRepository.GetAllSiteInfosAsync(tenantId, authorizedSites, _cancellationToken))
                .GroupBy(x => x.Guid).ToDictionary(x => x.Key, x => x.First());

            var reportParams = new MostPopularContentReportParams
            {
                StartDate = dateFilter.From,
                EndDate = dateFilter.To,
                SitesId = sitesByGuid.Keys.Select(x => x.ToString()).ToList(),
                ContentType = contentType
            };

            // Only the first selected object narrows the report. If it is not found, no parent is
            // sent and the whole of the permitted sites is ranked.
            if (selectedSharePointObjectIds.Any())
            {
                var parentObject = await _sharePointObjectsRepository.GetSharePointObjectByIdAsync(selectedSharePointObjectIds.First(), _cancellationToken);
                if (parentObject != null)
                {
                    reportParams.ParentObjectId = parentObject.SPGuid.ToString();
                    reportParams.ParentObjectType = getObjectType(parentObject);
                }
            }

            var report = await client.GetMostPopularContentReport(reportParams);

            // Rows of sites outside the permitted ones are dropped.
            var rows = report.Result
                .Where(x => Guid.TryParse(x.SiteId, out var siteGuid) && sitesByGuid.ContainsKey(siteGuid))
                .ToList();

            // Each item is resolved to its database record through its site; an item with no
            // record keeps DatabaseId -1, so it has no drill target.
            var requestedObjects = rows
                .Where(x => Guid.TryParse(x.Id, out _))
                .Select(x => (sitesByGuid[Guid.Parse(x.SiteId)].DatabaseId, Guid.Parse(x.Id)))
                .Distinct()
                .ToList();
            // The repository is queried only when at least one item Id is a Guid; otherwise the
            // lookup is simply empty.
            var dbObjects = requestedObjects.Any()
                ? await _sharePointObjectsRepository.GetSharePointObjectsByGuidAsync(requestedObjects, _cancellationToken)
                : new List<SecurityManager.Base.RepositoryDataTypes.SharePointObjectData>();
            // Keyed by (site database id, object Guid), matching the pairs requested above;
            // duplicate pairs keep the first record.
            var dbObjectsLookup = dbObjects.GroupBy(x => (x.SiteId, x.SPGuid)).ToDictionary(x => x.Key, x => x.First());

            return rows.Select(x =>
            {
                // The parse cannot fail here, since rows kept only site Ids that parse and are in
                // sitesByGuid.
                var site = sitesByGuid[Guid.Parse(x.SiteId)];
                var row = new PopularContentRowViewModel
                {
                    Id = x.Id,
                    DisplayName = x.DisplayName,
                    SiteName = x.SiteName ?? site.SiteName,
                    SiteId = site.DatabaseId,
                    SiteType = site.SiteType,
                    HitCount = x.HitCount,
                    UniqueVisitorsCount = x.UniqueVisitorsCount,
                    Type = x.Type,
                    DatabaseId = -1
                };

                // A row whose Id is not a Guid, or has no record, keeps DatabaseId -1 and no Url.
                if (Guid.TryParse(x.Id, out var objectGuid) && dbObjectsLookup.TryGetValue((site.DatabaseId, objectGuid), out var dbObject))
                {
                    row.DatabaseId = dbObject.Id;
                    row.Url = dbObject.Url;
                }

                return row;
            })
            .OrderByDescending(x => x.HitCount)
            .ToList();
        }
    }
}
