/*
 * Answers audit queries against a Cosmos DB container. getQueryDefinition turns a
 * queryable-properties object into a parameterized QueryDefinition, the Cosmos audit log
 * repository runs it, and the raw entries are either returned as they are or converted to
 * AuditData by a CosmosAuditMapper that the constructor creates. Row-info requests run several
 * such queries and pass the result sets to the row-info service. SharePoint object analytics
 * builds a 30-day query for one site and folds the returned records into hit, visitor and file
 * counts. The non-async members block on the repository's async calls, and the integer-id and
 * raw-index members throw NotSupportedException.
 */
using Microsoft.Azure.Cosmos;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.Audit;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Extensions;
using MivaVex.SecurityManager.Base.Interfaces.Audit;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.Cosmos;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business.Audit.Enum;
using MivaVex.SecurityManager.Business.Audit.Model;
using MivaVex.SecurityManager.Business.Audit.Query.Model;
using MivaVex.SecurityManager.Business.Data;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.LogsStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Audit
{
    public class CosmosAuditService : IAuditService
    {
        private readonly IAuditRowInfoService _auditRowInfoService;
        private readonly ISitesRepository _sitesRepository;
        private readonly ICosmosAuditLogRepository _cosmosAuditLogRepository;
        private readonly IAuditDataMapper _auditDataMapper;
        private readonly IFieldSelectorFactory _fieldSelectorFactory;

        public CosmosAuditService(IAuditRowInfoService auditRowInfoService,
            ISitesRepository sitesRepository,
            ICosmosAuditLogRepository cosmosAuditLogRepository,
            IFieldSelectorFactory fieldSelectorFactory)
        {
            _auditRowInfoService = auditRowInfoService;
            _sitesRepository = sitesRepository;
            _cosmosAuditLogRepository = cosmosAuditLogRepository;
            _fieldSelectorFactory = fieldSelectorFactory;
            // The mapper is not injected: each instance builds its own CosmosAuditMapper, so
            // changing how entries are mapped means changing this line.
            _auditDataMapper = new CosmosAuditMapper();
        }

        /// <inheritdoc />
        public List<AuditData> GetAuditReportData<TQueryableProperty>(TQueryableProperty queryableProperty, CancellationToken cancellationToken, int? maxResultsToReturn = null, bool getAdditionalInfos = false, FieldSelectorTypeEnum fieldSelectorType = FieldSelectorTypeEnum.Full) where TQueryableProperty : BaseQueryableProperties
        {
            // Delegates with TAuditData fixed to AuditData, so both overloads share the same
            // query-building and mapping path.
            return GetAuditReportData<AuditData, TQueryableProperty>(queryableProperty, cancellationToken, maxResultsToReturn, getAdditionalInfos, fieldSelectorType);
        }

        /// <inheritdoc />
        public List<TAuditData> GetAuditReportData<TAuditData, TQueryableProperty>(TQueryableProperty queryableProperty, CancellationToken cancellationToken, int? maxResultsToReturn = null, bool getAdditionalInfos = false, FieldSelectorTypeEnum fieldSelectorType = FieldSelectorTypeEnum.Full)
            where TAuditData : AuditData, new()
            where TQueryableProperty : BaseQueryableProperties
        {

            // GetAwaiter().GetResult() blocks the calling thread until the query finishes, and an
            // exception surfaces unwrapped rather than as an AggregateException. A null
            // maxResultsToReturn goes to the repository unchanged; MaxRowsInReport is not
            // substituted here.
            var auditData = _cosmosAuditLogRepository.FindEntries(getQueryDefinition(queryableProperty, fieldSelectorType), cancellationToken, maxResultsToReturn).GetAwaiter().GetResult();

            // getAdditionalInfos only affects mapping; the query text and its selected fields
            // depend on fieldSelectorType alone.
            return _auditDataMapper.ConvertRawAuditResultsToAuditData<TAuditData>(auditData, getAdditionalInfos);
        }

        public IEnumerable<CosmosAuditLogQueryResultEntry> GetCosmosRawAuditData<TQueryableProperty>(TQueryableProperty queryableProperty, CancellationToken cancellationToken, int? maxResultsToReturn = null, bool getAdditionalInfos = false, FieldSelectorTypeEnum fieldSelectorType = FieldSelectorTypeEnum.Full)
            where TQueryableProperty : BaseQueryableProperties
        {
            // Builds the same query as GetAuditReportData but returns the repository entries
            // without mapping them to AuditData.
            return _cosmosAuditLogRepository.FindEntries(getQueryDefinition(queryableProperty, fieldSelectorType), cancellationToken, maxResultsToReturn).GetAwaiter().GetResult();
        }

        /// <inheritdoc />
        public IIndexSearchResult GetRawAuditData<TQueryableProperty>(TQueryableProperty queryableProperty, CancellationToken cancellationToken, int? maxResultsToReturn = null, bool getAdditionalInfos = false, FieldSelectorTypeEnum fieldSelectorType = FieldSelectorTypeEnum.Full) where TQueryableProperty : BaseQueryableProperties
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public async Task<AuditInfo> GetSelectedRowAuditInfo(AuditInfoDTO auditInfoDto, CancellationToken cancellationToken)
        {
            // Each query carries its own row cap. The queries run one after another,
            // synchronously, and the result lists keep the order of rowInfoQueries when
            // GetAuditRowInfo receives them with the info type and tenant.
            var rowInfoQueries = _auditRowInfoService.GetRowAuditInfoQuery(auditInfoDto);
            var queryResults = new List<List<AuditData>>();
            rowInfoQueries.ForEach(q => queryResults.Add(GetAuditReportData(q.Query, cancellationToken, q.MaxNumberOfRowsInResultSet)));

            return await _auditRowInfoService.GetAuditRowInfo(queryResults, auditInfoDto.AuditInfoType, auditInfoDto.TenantId);
        }

        /// <inheritdoc />
        public async Task<AnalyticsData> GetSpObjectAnalyticsData(Guid tenantGuid, SharePointObjectInfo spObjectInfo, CancellationToken cancellationToken)
        {
            // A null object, or a connected site the repository does not find, yields null instead
            // of analytics.
            if (spObjectInfo == null)
            {
                return null;
            }

            // The site lookup uses CancellationToken.None rather than the caller's token, so it
            // cannot be cancelled from outside.
            var siteData = await _sitesRepository.GetConnectedSiteCollectionByDbId(spObjectInfo.ConnectedSiteID, CancellationToken.None);

            if (siteData == null)
            {
                return null;
            }

            // The window is the last 30 days up to now in UTC. DateTime.UtcNow is read twice, so
            // To is a moment later than From plus 30 days.
            var query = new SharePointQueryableProperties
            {
                CreationTime = new QueryableRange<DateTime>
                {
                    From = DateTime.UtcNow.AddDays(-30),
                    To = DateTime.UtcNow
                },
                OrganizationId = tenantGuid,
                Site = siteData.Guid
            };

            // OneDrive sites also restrict the workload list to the OneDrive workload description;
            // other sites keep the list as constructed.
            if (siteData.SiteType == SiteTypeEnum.OneDrive)
            {
                query.Workload.List.Add(AuditWorkloadEnum.OneDrive.GetDescription());
            }

            // IF IsRootWeb, then the site collection filter is used, else get data based on SharePointObjectTypeEnum
            if (!spObjectInfo.IsRootWeb)
            {
                // The type id is cast to SharePointObjectTypeEnum, and a value with no matching
                // case keeps the site-level filter. A Web replaces Site with its own guid. A List
                // filters by ListId on OneDrive and by WebId elsewhere. A ListItem filters by
                // ListId, and both folder kinds filter by ListItemUniqueId.
                switch ((SharePointObjectTypeEnum)spObjectInfo.SPObjectTypeID)
                {
                    case SharePointObjectTypeEnum.Web:
                        query.Site = spObjectInfo.SPGuid;
                        break;
                    case SharePointObjectTypeEnum.List:
                        if (siteData.SiteType == SiteTypeEnum.OneDrive)
                        {
                            query.ListId = spObjectInfo.SPGuid;
                        }
                        else
                        {
                            query.WebId = spObjectInfo.SPGuid;

                        }
                        break;
                    case SharePointObjectTypeEnum.ListItem:
                        query.ListId = spObjectInfo.SPGuid;
                        break;
                    case SharePointObjectTypeEnum.Folder:
                    case SharePointObjectTypeEnum.PnPFolder:
                        query.ListItemUniqueId = spObjectInfo.SPGuid;
                        break;
                }
            }

            // The cap is MaxRowsInReport, read from options on each access. Because the query
            // sorts by creationTime descending, the analytics cover at most that many of the
            // newest records.
            var auditData = GetAuditReportData(query, cancellationToken, MaxRowsInReport);
            var analytics = mapToAnalyticsData(auditData);
            // LastModified and ConnectedSiteCollectionID come from the object info, not from the
            // audit records.
            analytics.LastModified = spObjectInfo.LastUpdated;
            analytics.ConnectedSiteCollectionID = spObjectInfo.ConnectedSiteID;

            return analytics;
        }

        /// <inheritdoc />
        [Obsolete("This method is not supported when using CosmosDB, CosmosDB does not use RowID-s, please use GetRowDetailsByGuidId instead.")]
        public IEnumerable<AuditRowDetailsDTO> GetRowDetailsByIntId<TSchema>(int id, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public IEnumerable<AuditRowDetailsDTO> GetRowDetailsByGuidId(Guid tenantGuid, Guid rowGuid, DateTime creationTime, CancellationToken cancellationToken)
        {
            // Stays null when no record matches, so callers get null rather than an empty list.
            List<AuditRowDetailsDTO> result = null;

            // Setting Id sends getQueryDefinition down its single-document branch, so the MinValue
            // to MaxValue creation range never appears in the query text.
            AuditOverviewQueryableProperties query = new AuditOverviewQueryableProperties()
            {
                Id = rowGuid,
                CreationTime = new QueryableRange<DateTime> { From = DateTime.MinValue, To = DateTime.MaxValue },
                OrganizationId = tenantGuid
            };

            // Only the first entry is kept; the id branch already selects at most one document.
            var record = _cosmosAuditLogRepository.FindEntries(getQueryDefinition(query, FieldSelectorTypeEnum.Full), cancellationToken).GetAwaiter().GetResult().FirstOrDefault();

            if (record != null)
            {
                // These four keys are left out of the details; string[].Contains compares with
                // ordinal, case-sensitive equality.
                var hiddenProperties = new string[] { "CreationTime", "Operation", "UserId", "Details" };
                result = new List<AuditRowDetailsDTO>();

                foreach (var kvp in record)
                {
                    var propValue = kvp.Value;
                    var propName = kvp.Key;
                    // Null values and values whose ToString() is empty are skipped. A record
                    // holding only hidden or empty fields therefore gives an empty list, not null.
                    if (propValue != null && !hiddenProperties.Contains(propName) && propValue.ToString().Length > 0)
                    {
                        result.Add(new AuditRowDetailsDTO() { PropertyName = propName, Value = propValue });
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Maximum number of rows returned to UI from quering the Index, this value is configurable of Admin UI, see 
        /// <see cref="OptionIDEnum.MaxNumberOfRowsInReportUI"/>
        /// This value is used to configure: RowInfo, DetailsTable
        /// </summary>
        public int MaxRowsInReport
        {
            get
            {
                // Read through the options repository on every get; nothing is cached in this
                // class.
                return OptionsRepositoryObsolete.GetOption_Integer(OptionIDEnum.MaxNumberOfRowsInReportUI);
            }
        }

        /// <summary>
        /// Makes one pass over the records. FileAccessed operations add their source file name to a
        /// set, and operations listed in OperationNamesCalculateSiteHits count as hits. Distinct
        /// users and files come from set sizes, so repeated names count once.
        /// </summary>
        private AnalyticsData mapToAnalyticsData(List<AuditData> auditData)
        {
            AnalyticsData analyticData = new AnalyticsData();
            HashSet<string> uniqueVisitor = new HashSet<string>();
            HashSet<string> filesViewed = new HashSet<string>();
            DateTime? lastVisited = null;
            Dictionary<string, HashSet<string>> uniqueVisitorsPerDay = new Dictionary<string, HashSet<string>>();

            auditData.ForEach(a =>
            {
                // Equals is called on OperationOriginal, so it must be non-null here; the
                // comparison is ordinal and case-sensitive.
                if (a.OperationOriginal.Equals("FileAccessed"))
                {
                    filesViewed.Add(a.SourceFileName);
                }

                if (ManagementConfigurationSettings.OperationNamesCalculateSiteHits.Contains(a.OperationOriginal))
                {
                    // Day keys format the date part of CreationTime with AnalyticsData.DateFormat.
                    // For example, events at 09:15 and 17:40 on one day share a key.
                    var formattedDate = a.CreationTime.Date.ToString(AnalyticsData.DateFormat);
                    analyticData.SiteHits++;
                    uniqueVisitor.Add(a.UserId);
                    // lastVisited keeps the latest CreationTime among hit operations and stays
                    // null when there are no hits.
                    if (lastVisited.HasValue)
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

                    // Per-day counts grow only for keys already present in HitsChartData. A hit on
                    // a day missing from the chart still adds to SiteHits but not to the chart.
                    if (analyticData.HitsChartData.ContainsKey(formattedDate))
                    {
                        analyticData.HitsChartData[formattedDate]++;
                    }

                    // Per-day visitor sets are built for every hit day, whether or not the chart
                    // has that day.
                    if (!uniqueVisitorsPerDay.ContainsKey(formattedDate))
                    {
                        uniqueVisitorsPerDay[formattedDate] = new HashSet<string> { a.UserId };
                    }
                    else
                    {
                        uniqueVisitorsPerDay[formattedDate].Add(a.UserId);
                    }
                }
            });

            // Copies each day's distinct visitor count into UniqueVisitorsChartData, again only
            // for days the chart already holds. Example: hits by users A, A and B on one chart day
            // give 3 hits and 2 unique visitors for that day.
            uniqueVisitorsPerDay.Keys.ForEach(key =>
            {
                if (analyticData.UniqueVisitorsChartData.ContainsKey(key))
                {
                    analyticData.UniqueVisitorsChartData[key] = uniqueVisitorsPerDay[key].Count;
                }
            });

            analyticData.UniqueVisitors = uniqueVisitor.Count;
            analyticData.FilesViewed = filesViewed.Count;
            analyticData.LastVisited = lastVisited;

            return analyticData;
        }

        private QueryDefinition getQueryDefinition(BaseQueryableProperties queryableProperties, FieldSelectorTypeEnum fieldSelectorType)
        {
            QueryDefinition result;

            // A non-empty Id overrides every other filter except the organization and fetches at most one document by id.
            if (!queryableProperties.Id.Equals(Guid.Empty))
            {
                // The id and organization are bound as parameters rather than written into the
                // query text.
                result = new QueryDefinition("SELECT TOP 1 * FROM c WHERE c.id = @id AND c.organizationId = @organizationId")
                .WithParameter("@id", queryableProperties.Id)
                .WithParameter("@organizationId", queryableProperties.OrganizationId);
            }
            else
            {
                // The filter text and its named parameters come from the queryable properties and
                // from the field selector that fieldSelectorType picks. The parameter keys have no
                // @ prefix, which is added when they are bound below.
                var queryFilter = queryableProperties.GenerateQueryDefinitionParameters(null, _fieldSelectorFactory.CreateFieldSelector(fieldSelectorType));

                // The ORDER BY is appended after the generated filter text, so that text must end
                // where an ORDER BY clause can follow.
                queryFilter.QueryText = queryFilter.QueryText + " ORDER BY c.creationTime DESC"; // Latest to oldest

                result = new QueryDefinition(queryFilter.QueryText);

                // WithParameter adds to the same QueryDefinition and returns it, so its return
                // value can be ignored here.
                foreach (var param in queryFilter.Parameters)
                {
                    result.WithParameter("@" + param.Key, param.Value);
                }
            }

            return result;
        }

        public async Task<long> GetIndexEventNumber(CancellationToken cancellationToken)
        {
            // Counts every document in the container, with no organization filter, so the total
            // covers all tenants stored there.
            QueryDefinition query = new QueryDefinition("SELECT COUNT(1) AS Count FROM c");

            var result = (await _cosmosAuditLogRepository.FindEntries(query, cancellationToken)).FirstOrDefault();

            // A missing or null Count returns 0. A present value is unboxed with a direct cast,
            // which requires the stored object to be a boxed long.
            if (result.ContainsKey("Count") && result["Count"] != null)
            {
                return (long)result["Count"];
            }

            return 0;
        }
    }
}
