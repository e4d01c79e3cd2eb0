/*
 * Writes audit log entries to a Cosmos DB container named "AuditLogEntries" and runs queries
 * against it. Before writing, entries are mapped with AutoMapper into a DTO. The container comes
 * from either a regular client or a bulk client, and each is looked up on first use and then
 * cached in a field. AddEntries chooses sequential or concurrent writes from the
 * ImportAuditLogContentWithBulk option. FindEntries runs a query supplied by the caller and turns
 * each returned document into a result entry. Keys get a capital first letter, system properties
 * starting with an underscore are dropped, and scalar values pass through the audit data mapper.
 */
using AutoMapper;
using Microsoft.Azure.Cosmos;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using MivaVex.SecurityManager.Base.Interfaces.Audit;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.Cosmos;
using MivaVex.SecurityManager.Repository.CosmosDbInfrastructure;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Repository
{
    public class CosmosAuditLogRepository : ICosmosAuditLogRepository
    {
        public CosmosAuditLogRepository(ICosmosDbAccessor cosmosDbAccessor, IAuditDataMapper auditDataMapper, IOptions<CosmosDbOptions> options, IMapper mapper) {
            _mapper = mapper;
            _auditDataMapper = auditDataMapper;
            _cosmosDbAccessor = cosmosDbAccessor;
            _options = options;
            // A missing options value turns bulk import off, so AddEntries then writes one entry
            // at a time.
            _bulkAddAllowed = options.Value != null && options.Value.ImportAuditLogContentWithBulk;
        }
        private readonly ICosmosDbAccessor _cosmosDbAccessor;
        private readonly IMapper _mapper;
        private readonly IAuditDataMapper _auditDataMapper;
        private readonly IOptions<CosmosDbOptions> _options;
        private const string LogsContainerId = "AuditLogEntries";
        /// <summary>
        /// The batch limit that addEntriesBulk uses for tasks still in flight.
        /// </summary>
        private const int MaxAddTasks = 10000;
        private readonly bool _bulkAddAllowed;

        private Container _logsContainer;
        private Container _logsBulkContainer;
        /// <summary>
        /// Looks up the container from the regular client on first call and returns the cached one
        /// after that. It throws if no options were injected.
        /// </summary>
        private Container getLogsContainer() {
            if(_options == null) {
                throw new Exception("No CosmosDbOptions provided.");
            }
            if (_logsContainer == null) {
                _logsContainer = _cosmosDbAccessor.GetClient().GetDatabase(_options.Value.DatabaseId).GetContainer(LogsContainerId);
            }
            return _logsContainer;
        }
        /// <summary>
        /// Works like getLogsContainer, but uses the bulk client. It is used only by bulk adds.
        /// </summary>
        private Container getBulkLogsContainer() {
            if (_options == null) {
                throw new Exception("No CosmosDbOptions provided.");
            }
            if (_logsBulkContainer == null) {
                _logsBulkContainer = _cosmosDbAccessor.GetBulkClient().GetDatabase(_options.Value.DatabaseId).GetContainer(LogsContainerId);
            }
            return _logsBulkContainer;
        }
        public Task AddEntry(CosmosAuditLogEntry entry) {
            return AddEntry(entry, false);
        }
        /// <summary>
        /// A Conflict status means an item with the same identity is already stored. It is
        /// swallowed, so adding the same entry again does nothing instead of failing. Any other
        /// Cosmos error still propagates.
        /// </summary>
        private async Task AddEntry(CosmosAuditLogEntry entry, bool withBulkAdd) {
            var d = _mapper.Map<CosmosAuditLogEntry, AuditLogEntryDCosmosDbDto>(entry);
            try {
                await (withBulkAdd ? getBulkLogsContainer() : getLogsContainer()).CreateItemAsync(d);
            }
            catch(CosmosException ce) when(ce.StatusCode == HttpStatusCode.Conflict) {
                //Already exists
            }
        }
        public async Task AddEntries(IEnumerable<CosmosAuditLogEntry> entries) {
            if(_bulkAddAllowed) {
                await addEntriesBulk(entries);
            }
            else {
                await addEntriesNonBulk(entries);
            }
        }
        private async Task addEntriesNonBulk(IEnumerable<CosmosAuditLogEntry> entries) {
            foreach (var entry in entries)
            {
                await AddEntry(entry, false);
            }
        }
        /// <summary>
        /// Starts each write without awaiting it, so the writes overlap. Once more than MaxAddTasks
        /// are pending, it waits for all of them and starts a new batch. For example, 25000 entries
        /// run as batches of 10001, 10001 and 4998. If any write in a batch fails, WhenAll throws
        /// and the entries after it are never started.
        /// </summary>
        private async Task addEntriesBulk(IEnumerable<CosmosAuditLogEntry> entries) {
            var tasks = new List<Task>();
            foreach (var entry in entries)
            {
                tasks.Add(AddEntry(entry, true));
                if(tasks.Count > MaxAddTasks) {
                    await Task.WhenAll(tasks);
                    tasks.Clear();
                }
            }
            await Task.WhenAll(tasks);
        }
        public async Task<List<CosmosAuditLogQueryResultEntry>> FindEntries(QueryDefinition query, CancellationToken cancellationToken, int? maxResultsToReturn = null)
        {
            var results = new List<CosmosAuditLogQueryResultEntry>();
            // MaxBufferedItemCount limits how many items the SDK buffers on the client while it
            // pages through the query.
            FeedIterator<ExpandoObject> feedIterator = getLogsContainer().GetItemQueryIterator<ExpandoObject>(query, requestOptions: new QueryRequestOptions { MaxBufferedItemCount = 2500 });

            // A null limit becomes -1. The check below runs only for positive values, so null,
            // zero or a negative limit all mean no limit.
            var maxResultsCount = maxResultsToReturn ?? -1;
            var totalResults = 0;

            while (feedIterator.HasMoreResults)
            {
                foreach (var item in await feedIterator.ReadNextAsync(cancellationToken))
                {
                    totalResults++;
                    if (maxResultsCount > 0)
                    {
                        // The counter is raised before the check, so the method returns when it
                        // sees item max+1. For example, with a limit of 3, items 1 to 3 are added
                        // and the fourth ends the read, leaving exactly 3 results.
                        if(totalResults > maxResultsToReturn)
                        {
                            return results;
                        }
                    }
                    var r = new CosmosAuditLogQueryResultEntry();
                    foreach (var kvp in item)
                    {
                        // Keys that start with an underscore are Cosmos system properties such as
                        // _rid or _etag, so they are not copied.
                        if (!kvp.Key.StartsWith("_"))
                        {
                            // Only the first letter is capitalised, so "userName" becomes
                            // "UserName" and the rest is left as it is.
                            var propName = char.ToUpper(kvp.Key[0]) + kvp.Key.Substring(1);
                            // Arrays and nested objects are stored as JSON text, so every non-null
                            // value that is not a scalar reaches the result as a string.
                            if (kvp.Value is List<object> x)
                            {
                                var valueString = JArray.FromObject(x).ToString();
                                r[propName] = valueString;
                            }
                            else if (kvp.Value is ExpandoObject exp)
                            {
                                r[propName] = JObject.FromObject(exp).ToString();
                            }
                            else if (kvp.Value == null)
                            {
                                r[propName] = kvp.Value;
                            }
                            else
                            {
                                // When the mapper changes a value, the raw value is kept as well,
                                // under the property name with "Original" added, so both forms are
                                // available.
                                var transformedValue = _auditDataMapper.TransformRawIndexValue(propName, kvp.Value);
                                r[propName] = transformedValue;
                                if (!transformedValue.Equals(kvp.Value))
                                {
                                    r[propName + "Original"] = kvp.Value;
                                }
                            }
                        }
                    }
                    results.Add(r);
                }
            }
            return results;
        }
    }
}
