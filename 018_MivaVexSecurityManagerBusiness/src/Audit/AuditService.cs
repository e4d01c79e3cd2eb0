/*
 * Searches an audit log index and turns the hits into report rows, row detail lists and 30-day
 * usage analytics for a SharePoint object. Each request fills a queryable-properties object, which
 * QueryCreator turns into an index query. That query is searched within the object's creation-time
 * range, and the AuditDataMapper created by the service maps the hits to AuditData. Row-info
 * lookups go to IAuditRowInfoService, which receives search results built here. Analytics combine
 * a site lookup from ISitesRepository, a search capped by a global option, and an in-memory count
 * of hits, visitors and viewed files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.Audit;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Helpers;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.Cosmos;
using MivaVex.SecurityManager.Business.Audit.Enum;
using MivaVex.SecurityManager.Business.Audit.Model;
using MivaVex.SecurityManager.Business.Audit.Query;
using MivaVex.SecurityManager.Business.Audit.Query.Model;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.LogsStorage;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.LogsStorage;

namespace MivaVex.SecurityManager.Business.Audit
{
    public class AuditService : IAuditService
    {
        /// <summary>
        /// Backing field for the lazy searcher below; it stays null until the first search through
        /// that property.
        /// </summary>
        private IIndexSearcher _indexSearcher;
        /// <summary>
        /// Fetches the searcher from LogsStorageManager on first use and caches it for later calls.
        /// The row-detail methods call LogsStorageManager directly instead of using this cache.
        /// </summary>
        private IIndexSearcher indexSearcher => _indexSearcher ??= LogsStorageManager.GetIndexSearcherInstance();
        private readonly IAuditRowInfoService _auditRowInfoService;
        private readonly ISitesRepository _sitesRepository;
        private readonly IGlobalOptionsService _globalOptionsService;
        /// <summary>
        /// Built in the constructor rather than injected, so every service instance has its own
        /// mapper.
        /// </summary>
        private readonly AuditDataMapper _auditDataMapper;

        public AuditService(IAuditRowInfoService auditRowInfoService,
            ISitesRepository sitesRepository, IGlobalOptionsService globalOptionsService)
        {
            _auditRowInfoService = auditRowInfoService;
            _sitesRepository = sitesRepository;
            _globalOptionsService = globalOptionsService;
            _auditDataMapper = new AuditDataMapper();
        }

        /// <summary>
        /// Convenience overload that fixes the result row type to AuditData.
        /// </summary>
        public List<AuditData> GetAuditReportData<TQueryableProperty>(TQueryableProperty queryableProperty,
            CancellationToken cancellationToken,
            int? maxResultsToReturn = null,
            bool getAdditionalInfos = false,
            FieldSelectorTypeEnum fieldSelectorType = FieldSelectorTypeEnum.AllFields)
            where TQueryableProperty : BaseQueryableProperties
        {
            return GetAuditReportData<AuditData, TQueryableProperty>(queryableProperty, cancellationToken, maxResultsToReturn, getAdditionalInfos, fieldSelectorType);
        }

        /// <summary>
        /// Runs the raw search and maps each hit to TAuditData. The same getAdditionalInfos flag is
        /// passed to both the search and the mapper, so both steps agree on whether extra info is
        /// involved.
        /// </summary>
        public List<TAuditData> GetAuditReportData<TAuditData, TQueryableProperty>(TQueryableProperty queryableProperty,
            CancellationToken cancellationToken,
            int? maxResultsToReturn = null,
            bool getAdditionalInfos = false,
            FieldSelectorTypeEnum fieldSelectorType = FieldSelectorTypeEnum.AllFields)
            where TAuditData : AuditData, new()
            where TQueryableProperty : BaseQueryableProperties
        {
            var indexResult = GetRawAuditData(queryableProperty, cancellationToken, maxResultsToReturn, getAdditionalInfos, fieldSelectorType);
            return _auditDataMapper.ConvertIndexResultToAuditData<TAuditData>(indexResult, getAdditionalInfos);
        }

        public IEnumerable<CosmosAuditLogQueryResultEntry> GetCosmosRawAuditData<TQueryableProperty>(TQueryableProperty queryableProperty,
            CancellationToken cancellationToken,
            int? maxResultsToReturn = null,
            bool getAdditionalInfos = false,
            FieldSelectorTypeEnum fieldSelectorType = FieldSelectorTypeEnum.Full)
            where TQueryableProperty : BaseQueryableProperties
        {
            // The index has no Cosmos entries; use GetRawAuditData for its rows.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds the query from the queryable properties. Their CreationTime bounds are also
        /// passed to the searcher as its time range.
        /// </summary>
        public IIndexSearchResult GetRawAuditData<TQueryableProperty>(TQueryableProperty queryableProperty,
            CancellationToken cancellationToken,
            int? maxResultsToReturn = null,
            bool getAdditionalInfos = false,
            FieldSelectorTypeEnum fieldSelectorType = FieldSelectorTypeEnum.AllFields)
            where TQueryableProperty : BaseQueryableProperties
        {
            var queryBuilder = new QueryCreator<TQueryableProperty>();
            var query = queryBuilder.CreateLuceneQuery(queryableProperty);
            // A missing limit selects the searcher overload that takes no result count. A value
            // selects the overload that caps the hits at that number.
            if (!maxResultsToReturn.HasValue)
            {
                return indexSearcher.Search(query, queryableProperty.CreationTime.From, queryableProperty.CreationTime.To, cancellationToken, fieldSelectorType);
            }
            return indexSearcher.Search(query, maxResultsToReturn.Value, queryableProperty.CreationTime.From, queryableProperty.CreationTime.To, cancellationToken, fieldSelectorType);
        }

        public async Task<AuditInfo> GetSelectedRowAuditInfo(AuditInfoDTO auditInfoDto, CancellationToken cancellationToken)
        {
            // Select is deferred, so no search runs here. Each query returned by the row-info
            // service is searched, capped at its own MaxNumberOfRowsInResultSet, only when
            // GetAuditRowInfo enumerates the sequence.
            var getRowAuditInfoQuery = _auditRowInfoService.GetRowAuditInfoQuery(auditInfoDto).Select(q => this.GetAuditReportData<BaseQueryableProperties>(q.Query, cancellationToken, q.MaxNumberOfRowsInResultSet));
            return await _auditRowInfoService.GetAuditRowInfo(getRowAuditInfoQuery, auditInfoDto.AuditInfoType, auditInfoDto.TenantId);
        }

        public async Task<AnalyticsData> GetSpObjectAnalyticsData(Guid tenantGuid, SharePointObjectInfo spObjectInfo, CancellationToken cancellationToken)
        {
            // Returns null, not empty analytics, when either the object or its connected site
            // collection cannot be found.
            if (spObjectInfo == null)
                return null;
            var site = await _sitesRepository.GetConnectedSiteCollectionByDbId(spObjectInfo.ConnectedSiteID, CancellationToken.None);
            if (site == null)
                return null;
            // Starts with a site-wide filter covering the last 30 days in UTC for the given
            // tenant. The switch below may narrow it further.
            var analyticsReportQuery = new SharePointQueryableProperties
            {
                CreationTime = new QueryableRange<DateTime>
                {
                    From = DateTime.UtcNow.AddDays(-30),
                    To = DateTime.UtcNow
                },
                OrganizationId = tenantGuid,
                Site = site.Guid,
            };
            // For OneDrive sites, the OneDrive workload description is added to the workload
            // filter.
            if (site.SiteType == SiteTypeEnum.OneDrive)
            {
                analyticsReportQuery.Workload.List.Add(AuditWorkloadEnum.OneDrive.GetDescription());
            }
            // The root web keeps the site-level filter. Other objects replace or add a filter
            // according to their type, and any unlisted type keeps the site filter.
            if (!spObjectInfo.IsRootWeb)
            {
                switch ((SharePointObjectTypeEnum)spObjectInfo.SPObjectTypeID)
                {
                    case SharePointObjectTypeEnum.Site:
                        analyticsReportQuery.Site = spObjectInfo.SPGuid;
                        break;
                    case SharePointObjectTypeEnum.Web:
                        // In a OneDrive site a web-type object is filtered by ListId instead of
                        // WebId.
                        if (site.SiteType == SiteTypeEnum.OneDrive)
                        {
                            analyticsReportQuery.ListId = spObjectInfo.SPGuid;
                        }
                        else
                        {
                            analyticsReportQuery.WebId = spObjectInfo.SPGuid;
                        }
                        break;
                    case SharePointObjectTypeEnum.List:
                        analyticsReportQuery.ListId = spObjectInfo.SPGuid;
                        break;
                    case SharePointObjectTypeEnum.File:
                    case SharePointObjectTypeEnum.Item:
                        analyticsReportQuery.ListItemUniqueId = spObjectInfo.SPGuid;
                        break;
                }
            }
            // Capped at the UI report row limit, and only the collaboration field set is
            // requested.
            var auditdata = GetAuditReportData(analyticsReportQuery, cancellationToken, MaxRowsInReport, fieldSelectorType: FieldSelectorTypeEnum.CollaborationFields);
            var analyticData =  mapToAnalyticsData(auditdata);
            analyticData.LastModified = spObjectInfo.LastUpdated;
            analyticData.ConnectedSiteCollectionID = spObjectInfo.ConnectedSiteID;
            return analyticData;
        }

        /// <summary>
        /// Read from global options on every access, and waits synchronously for the async option
        /// call.
        /// </summary>
        public int MaxRowsInReport => _globalOptionsService.GetOption_Integer(OptionIDEnum.MaxNumberOfAuditRowsInReportUI).GetAwaiter().GetResult();

        /// <summary>
        /// Returns an empty list when the id matches no row or when no fields remain after
        /// filtering.
        /// </summary>
        public IEnumerable<AuditRowDetailsDTO> GetRowDetailsByIntId<TSchema>(int id, CancellationToken cancellationToken)
        {
            var details = new List<AuditRowDetailsDTO>();
            var result = LogsStorageManager.GetIndexSearcherInstance().Search(id, cancellationToken);
            var row = result?.Results?.FirstOrDefault();
            var type = typeof(TSchema);
            // Any index field whose key matches a property name of TSchema is dropped, keeping
            // only fields beyond that base schema.
            var baseSchemaProperties = type.GetProperties().Select(x => x.Name).ToList();
            // The dictionary uses case-insensitive keys, so the priority-name lookups below match
            // any casing.
            var fields = row?.Fields?.Where(x => !baseSchemaProperties.Contains(x.Key)).ToDictionary(pair => pair.Key, pair => pair.Value, StringComparer.OrdinalIgnoreCase);
            if (fields == null || !fields.Any())
                return details;
            // These fields come first in this fixed order, and the remaining fields follow in
            // dictionary order. For example, fields Workload, UserAgent and SiteUrl come out as
            // SiteUrl, Workload, UserAgent.
            var priorityFieldsList = new List<string> { "SiteUrl", "ObjectId", "ItemType", "Workload" };
            var fieldsList = new List<IIndexSearchResultField>();
            foreach (var key in priorityFieldsList)
            {
                if (fields.ContainsKey(key))
                {
                    fieldsList.Add(fields[key]);
                }
            }

            foreach (var key in fields.Keys.Where(x => priorityFieldsList.All(s => string.Compare(s, x, StringComparison.OrdinalIgnoreCase) != 0)))
            {
                fieldsList.Add(fields[key]);
            }
            // Fields whose value is null or turns into an empty string are left out of the result.
            fieldsList.Where(x => x.Value != null && x.Value.ToString().Length > 0).ForEach(x =>
            {
                details.Add(new AuditRowDetailsDTO
                {
                    PropertyName = x.Name,
                    Value = x.Value
                });
            });
            return details;
        }

        /// <summary>
        /// Returns null, not an empty sequence, when no row is found.
        /// </summary>
        public IEnumerable<AuditRowDetailsDTO> GetRowDetailsByGuidId(Guid tenantGuid, Guid rowGuid, DateTime creationTime, CancellationToken cancellationToken)
        {
            IEnumerable<AuditRowDetailsDTO> details = null;
            // The query filter allows a window of 10 seconds either side of the UTC creation time.
            // The search range passed below spans a day either side of creationTime.
            var auditOverviewQueryableProperties = new AuditOverviewQueryableProperties
            {
                Id = rowGuid,
                CreationTime = new QueryableRange<DateTime> { From = creationTime.ToUniversalTime().AddSeconds(-10), To = creationTime.ToUniversalTime().AddSeconds(10) },
                OrganizationId = tenantGuid,
            };
            var queryBuilder = new QueryCreator<AuditOverviewQueryableProperties>();
            var query = queryBuilder.CreateLuceneQuery(auditOverviewQueryableProperties);
            // Asks for at most one hit.
            var foundResult = LogsStorageManager.GetIndexSearcherInstance().Search(query, 1, creationTime.AddDays(-1), creationTime.AddDays(1), cancellationToken);
            var foundRow = foundResult.Results.FirstOrDefault();
            if (foundRow != null)
            {
                // These keys are dropped from the detail list, as are fields with null or empty
                // values.
                var ignoredProps = new[]
                {
                    "CreationTime", "Operation", "RowId", "UserId", "Details", "Item", "ClientIP"
                };
                // The Where/Select chain is lazy, so the fields are filtered when the caller
                // enumerates the result.
                details = foundRow.Fields.Where(field => !ignoredProps.Contains(field.Key) && field.Value != null && field.Value.Value.ToString().Length > 0)
                    .Select(field => new AuditRowDetailsDTO
                    {
                        PropertyName = field.Key,
                        Value = field.Value.Value
                    });
            }
            return details;
        }

        public Task<long> GetIndexEventNumber(CancellationToken cancellationToken)
        {
            // Reads the event count from the index writer's statistics, widens it to long and
            // returns it as an already completed task.
            var stats = LogsStorageManager.GetIndexWriterInstance().GetIndexStats();
            return Task.FromResult((long)stats.EventsNumber);
        }

        /// <summary>
        /// Aggregates the rows in one pass. A FileAccessed row adds its ObjectId to the set of
        /// viewed files, with a case-sensitive comparison. An operation listed in
        /// OperationNamesCalculateSiteHits counts as a hit, with its user and day recorded.
        /// </summary>
        private AnalyticsData mapToAnalyticsData(List<AuditData> auditData)
        {
            var analyticData = new AnalyticsData();
            var uniqueVisitor = new HashSet<string>();
            var filesViewed = new HashSet<string>();
            DateTime? lastVisited = null;
            Dictionary<string, HashSet<string>> uniqueVisitorsPerDay = new Dictionary<string, HashSet<string>>();
            auditData.ForEach(a =>
            {
                if (a.OperationOriginal.Equals("FileAccessed"))
                {
                    filesViewed.Add(a.ObjectId);
                }
                if (ManagementConfigurationSettings.OperationNamesCalculateSiteHits.Contains(a.OperationOriginal))
                {
                    // Day key in AnalyticsData.DateFormat, taken from the date part of
                    // CreationTime.
                    var formatedDate = a.CreationTime.Date.ToString(AnalyticsData.DateFormat);
                    analyticData.SiteHits++;
                    uniqueVisitor.Add(a.UserId);
                    // Tracks the latest hit time. It stays null when no row counts as a hit.
                    if (lastVisited != null)
                    {
                        if (lastVisited < a.CreationTime)
                        {
                            lastVisited = a.CreationTime;
                        }
                    }
                    else
                    {
                        lastVisited = a.CreationTime;
                    }
                    // Only days already present as keys in HitsChartData are incremented, and hits
                    // on other days still count toward SiteHits.
                    if (analyticData.HitsChartData.ContainsKey(formatedDate))
                    {
                        analyticData.HitsChartData[formatedDate]++;
                    }

                    // A set of distinct users is collected per day. For example, two hits by user
                    // A and one by B on the same day give a count of 2 for that day and add 3 to
                    // SiteHits.
                    if (!uniqueVisitorsPerDay.ContainsKey(formatedDate))
                    {
                        uniqueVisitorsPerDay[formatedDate] = new HashSet<string> { a.UserId };
                    }
                    else
                    {
                        uniqueVisitorsPerDay[formatedDate].Add(a.UserId);
                    }
                }
            });

            // As with hits, only days already present in UniqueVisitorsChartData receive a count.
            uniqueVisitorsPerDay.Keys.ForEach(key =>
            {
                if (analyticData.UniqueVisitorsChartData.ContainsKey(key))
                    analyticData.UniqueVisitorsChartData[key] = uniqueVisitorsPerDay[key].Count;
            });
            analyticData.UniqueVisitors = uniqueVisitor.Count;
            analyticData.FilesViewed = filesViewed.Count;
            analyticData.LastVisited = lastVisited;
            return analyticData;
        }
    }
}
