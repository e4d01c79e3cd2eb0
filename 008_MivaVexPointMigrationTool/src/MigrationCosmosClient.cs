/*
 * Maps audit log entries to Cosmos DB documents, gives each a time-to-live and a partition key,
 * and bulk-imports them with upsert into the AuditLogEntriesV2 container, resending documents that
 * failed. The constructor builds a DocumentClient and a bulk executor for that container, and
 * InitializeExecutor must then run once before AddEntries. Partition keys come from
 * ResolvePartitionKey(entry), which picks a site, team, group, user or global scheme. It delegates
 * to two static builders that combine years and week numbers into key strings.
 */
using AutoMapper;
using Microsoft.Azure.CosmosDB.BulkExecutor;
using Microsoft.Azure.CosmosDB.BulkExecutor.BulkImport;
using Microsoft.Azure.Documents;
using Microsoft.Azure.Documents.Client;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.Cosmos;
using MivaVex.SecurityManager.Repository.CosmosDbInfrastructure;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.Point.MigrationTool
{
    class MigrationCosmosClient : IMigrationCosmosClient
    {
        private readonly IMapper _mapper;

        private readonly DocumentClient _client;
        private readonly IBulkExecutor _bulkExecutor;

        private const string LogsContainerId = "AuditLogEntriesV2";

        private readonly int _maxRetriesOnHardFailure;
        /// <summary>
        /// Null means AddEntries sets no TimeToLive on the documents.
        /// </summary>
        private int? _dataRetentionInDays;

        public MigrationCosmosClient(
            IOptions<CosmosDbOptions> options,
            IOptions<MigrationCosmosDbOptions> migrationOptions,
            IMapper mapper)
        {
            _mapper = mapper;

            var policy = new ConnectionPolicy

            {
                ConnectionMode = ConnectionMode.Direct,
                ConnectionProtocol = Protocol.Https
            };

            _client = new DocumentClient(new Uri(options.Value.Endpoint), options.Value.Key, policy);

            // Runs synchronous queries at construction time and finds the database and the
            // collection by exact id.
            var coll = getCollectionIfExists(_client, options.Value.DatabaseId, LogsContainerId);

            _bulkExecutor = new BulkExecutor(_client, coll);
            _dataRetentionInDays = options.Value.AuditLogRetentionInDays;
            _maxRetriesOnHardFailure = migrationOptions.Value.MaxRetriesOnHardFailure;
        }

        /// <summary>
        /// Must be awaited before AddEntries. Setting both retry limits to zero after
        /// initialization means the client's own retry policy no longer retries throttled requests,
        /// so the bulk executor's own handling deals with them.
        /// </summary>
        public async Task InitializeExecutor()
        {
            await _bulkExecutor.InitializeAsync();

            _client.ConnectionPolicy.RetryOptions.MaxRetryWaitTimeInSeconds = 0;
            _client.ConnectionPolicy.RetryOptions.MaxRetryAttemptsOnThrottledRequests = 0;
        }

        public async Task<BulkImportResponse> AddEntries(IEnumerable<CosmosAuditLogEntry> entries)
        {
            // Camel-case names and omitted nulls decide the JSON shape that each mapped DTO has
            // when it is stored.
            var jsonSerializer = JsonSerializer.Create(createDefaultVoyagerSettings());

            // The query is lazy: mapping, TTL and partition-key assignment run only when
            // BulkImportAsync enumerates the sequence.
            IEnumerable<JObject> docs = entries
                .Select(x =>
                {
                    return _mapper.Map<CosmosAuditLogEntry, AuditLogEntryDCosmosDbDto>(x, opt =>
                    {
                        opt.AfterMap((src, dest) =>
                        {
                            if (_dataRetentionInDays.HasValue)
                            {
                                // Time left until expiry, measured from local midnight today. With
                                // a 30-day retention, an entry created 10 days before today's
                                // midnight gets 20 days = 1,728,000 s. If the result is zero or
                                // negative, the value the mapping produced is kept.
                                var ttl = (int)(dest.CreationTime.AddDays(_dataRetentionInDays.Value) - DateTime.Today)
                                    .TotalSeconds;
                                if (ttl > 0)
                                {
                                    dest.TimeToLive = ttl;
                                }
                            }
                            // TeamGuid has to be filled in before ResolvePartitionKey runs,
                            // because the Teams key is built from it.
                            if (dest.Workload == "MicrosoftTeams")

                                if (dest.AdditionalData?.ContainsKey("teamGuid") ?? false)
                                {
                                    dest.TeamGuid = dest.AdditionalData["teamGuid"].ToString();
                                }

                            ResolvePartitionKey(dest);
                        });
                    });
                })

                .Select(ent => JObject.FromObject(ent, jsonSerializer));
            // The do-while always sends at least once, even when the retry limit is zero or less.
            // With a limit of 3, there are at most 3 calls, and each retry sends only the
            // documents that failed in the previous call.
            bool hasFailures = false;
            int triesLeft = _maxRetriesOnHardFailure;
            BulkImportResponse importResponse;
            do
            {
                importResponse = await _bulkExecutor.BulkImportAsync(
                    documents: docs,
                    enableUpsert: true,
                    disableAutomaticIdGeneration: true,
                    maxConcurrencyPerPartitionKeyRange: null,
                    maxInMemorySortingBatchSize: null);
                hasFailures = importResponse.FailedImports.Count > 0;
                triesLeft--;
                // The failed documents come back as JSON strings and are parsed back into
                // JObjects. ToList fixes this set so the next call does not enumerate it lazily
                // again.
                docs = importResponse.FailedImports
                    .SelectMany(x => x.DocumentsFailedToImport)
                    .Cast<string>()
                    .Select(JObject.Parse)
                    .ToList();
            } while (hasFailures && triesLeft > 0);

            // Only the response of the last attempt is returned, so its counts and failures cover
            // just that attempt's documents.
            return importResponse;
        }

        /// <summary>
        /// Returns null if either the database or the collection with that id does not exist.
        /// </summary>
        private DocumentCollection getCollectionIfExists(DocumentClient client, string databaseName, string collectionName)
        {
            if (getDatabaseIfExists(client, databaseName) == null)
            {
                return null;
            }

            return 
                client.CreateDocumentCollectionQuery(UriFactory.CreateDatabaseUri(databaseName))
                .Where(c => c.Id == collectionName)
                .AsEnumerable()
                .FirstOrDefault();
        }

        private Database getDatabaseIfExists(DocumentClient client, string databaseName)
        {
            return client.CreateDatabaseQuery()
                .Where(d => d.Id == databaseName)
                .AsEnumerable()
                .FirstOrDefault();
        }

        /// <summary>
        /// Names become camel case, but dictionary keys and explicitly set names stay as they are.
        /// Null values are left out, and dates are written as ISO strings, with unspecified-kind
        /// values taken as UTC.
        /// </summary>
        private static JsonSerializerSettings createDefaultVoyagerSettings()
        {
            return new JsonSerializerSettings
            {
                ContractResolver = new DefaultContractResolver
                {
                    NamingStrategy = new CamelCaseNamingStrategy(false, false)
                },
                MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
                DateParseHandling = DateParseHandling.DateTime,

                DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind,
                NullValueHandling = NullValueHandling.Ignore,
                Converters = { new IsoDateTimeConverter
                {
                    DateTimeStyles = DateTimeStyles.AssumeUniversal
                }}
            };
        }


        /// <summary>
        /// Resolves partition key
        /// </summary>
        /// <param name="entry"></param>
        public void ResolvePartitionKey(AuditLogEntryDCosmosDbDto entry)
        {
            // Branch order sets priority. SharePoint or OneDrive without a site, and Teams without
            // a team guid, get the global weekly key first. After that the order is site, then
            // team, then group, then user, and finally the global key. Workloads outside
            // SharePoint, OneDrive and Teams go straight to the group and user checks.
            if (string.IsNullOrEmpty(entry.Site) && (entry.Workload == _spoWorkload || entry.Workload == _oneDriveWorkload) ||
                string.IsNullOrEmpty(entry.TeamGuid) && entry.Workload == _teamsWorkload)
            {
                // If there is no site or team guid(Teams) resolve global partition key
                entry.PartitionKey = ResolveGlobalPartitionKey(entry.Workload, entry.CreationTime)[0];
                return;
            }

            if (entry.Workload == _spoWorkload || entry.Workload == _oneDriveWorkload)
            {
                // With one site and no end date, the builder returns exactly one key, such as
                // "SPO_{site lowercased}_{year}_{week}".
                entry.PartitionKey = ResolvePartitionKey(entry.CreationTime, sites: new[] { entry.Site })[0];
                return;
            }

            if (entry.Workload == _teamsWorkload)
            {
                // Reaching this branch means the team guid is non-empty, because the empty case
                // returned earlier, so the array is always passed.
                entry.PartitionKey = ResolvePartitionKey(entry.CreationTime, teamGuids: !string.IsNullOrEmpty(entry.TeamGuid) ? new[] { entry.TeamGuid} : null)[0];
                return;
            }

            // If there is no given workload/user/group/team guid resolve PK based on groups
            if (entry.GroupID != null)
            {
                // A group takes priority over the user. An entry with neither group nor user id
                // falls back to the global weekly key.
                entry.PartitionKey = ResolvePartitionKey(entry.CreationTime, groups: entry.GroupID != null ? new[] { entry.GroupID.Value } : null)[0];
                return;
            }

            // A null workload is passed as an empty string, which matches no workload name and
            // gives the plain "{year}_{week}" key.
            if (string.IsNullOrEmpty(entry.UserId))
            {
                entry.PartitionKey = ResolveGlobalPartitionKey(entry.Workload ?? string.Empty, entry.CreationTime)[0];
                return;
            }

            // The user id is lowercased, so the id "UserA" in week 5 of year Y becomes
            // "usera_Y_5".
            entry.PartitionKey = ResolvePartitionKey(entry.CreationTime, users: !string.IsNullOrEmpty(entry.UserId) ? new[] { entry.UserId } : null)[0];
        }

        /// <summary>
        /// Resolves global partition key based on time period and workload. 
        /// </summary>
        /// <param name="workload">Custom partition key for workload,Ex: SPO</param>
        /// <param name="startDate">Start time to generate partition key per week for all years</param>
        /// <param name="endDate">End time to generate partition key per week for all years</param>
        /// <returns>List of partition keys</returns>
        public static List<string> ResolveGlobalPartitionKey(string workload, DateTime startDate, DateTime? endDate = null)
        {
            if (endDate != null)
            {
                if (startDate > endDate)
                {
                    throw new ArgumentException("Start date need to be before end date.");
                }
            }

            // The set starts with the start date's week, so a call without an end date yields
            // exactly one week number.
            var weekNumbers = new HashSet<int>();
            weekNumbers.Add(resolveWeekNumber(startDate));

            if (endDate != null)
            {
                // The loop stops before endDate. The end day's week is included only if the start
                // date or an earlier day in the range shares it.
                for (var date = startDate; date < endDate; date = date.AddDays(1))
                {
                    weekNumbers.Add(resolveWeekNumber(date));
                }
            }

            // Every year from the start year to the end year is paired with every collected week
            // number. A range that crosses a year end therefore also produces pairs such as the
            // later year with the earlier year's last week.
            var years = new HashSet<int> { startDate.Year };
            if (endDate != null)
            {
                for (var year = startDate.Year; year <= endDate.Value.Year; year++)
                {
                    years.Add(year);
                }
            }

            var result = new HashSet<string>();
            foreach (var year in years)
            {
                foreach (var weekNumber in weekNumbers)
                {
                    // Workload names are compared exactly and case-sensitively. SharePoint and
                    // OneDrive share the "SPO_" prefix, and Teams uses "Teams_".
                    if (workload.Equals(_spoWorkload) || workload.Equals(_oneDriveWorkload))
                    {
                        result.Add($"SPO_{year}_{weekNumber}");
                    }
                    else if (workload.Equals(_teamsWorkload))
                    {
                        result.Add($"Teams_{year}_{weekNumber}");
                    }
                    else
                    {
                        result.Add($"{year}_{weekNumber}");
                    }
                }
            }

            return result.ToList();

            // Under this rule the first day of the year is always week 1, and each following
            // Monday starts a new week, so week 1 can be shorter than seven days.
            int resolveWeekNumber(DateTime date) => _invariantCultureCalendar.GetWeekOfYear(
               date,
               System.Globalization.CalendarWeekRule.FirstDay,
               DayOfWeek.Monday);
        }

        /// <summary>
        /// Resolves partition key based on time period
        /// </summary>
        /// <param name="startDate">Start time to generate partition key per week for all years</param>
        /// <param name="endDate">End time to generate partition key per week for all years</param>
        /// <param name="sites">Sharepoint sites</param>
        /// <param name="groups">Azure ID groups</param>
        /// <param name="users">Azure ID users</param>
        /// <returns>List of partition keys</returns>
        public static List<string> ResolvePartitionKey(
            DateTime startDate,
            DateTime? endDate = null,
            IEnumerable<string> sites = null,
            IEnumerable<Guid> groups = null,
            IEnumerable<string> users = null,
            IEnumerable<string> teamGuids = null)
        {
            if (endDate != null)
            {
                if (startDate > endDate)
                {
                    throw new ArgumentException("Start date need to be before end date.");
                }
            }

            var weekNumbers = new HashSet<int>();
            weekNumbers.Add(resolveWeekNumber(startDate));

            if (endDate != null)
            {
                for (var date = startDate; date < endDate; date = date.AddDays(1))
                {
                    weekNumbers.Add(resolveWeekNumber(date));
                }
            }

            var years = new HashSet<int> { startDate.Year };
            if (endDate != null)
            {
                for (var year = startDate.Year; year <= endDate.Value.Year; year++)
                {
                    years.Add(year);
                }
            }

            var result = new HashSet<string>();
            // A null filter becomes an empty array, which adds no keys. If every filter is null or
            // empty, the result is an empty list.
            var sitesArr = sites == null ? Array.Empty<string>() : sites.ToArray();
            var groupsArr = groups == null ? Array.Empty<Guid>() : groups.ToArray();
            var usersArr = users == null ? Array.Empty<string>() : users.ToArray();
            var teamGuidsArr = teamGuids == null ? Array.Empty<string>() : teamGuids.ToArray();

            foreach (var year in years)
            {
                foreach (var weekNumber in weekNumbers)
                {
                    // Each kind of filter that is supplied adds its own keys to the same set for
                    // every year and week pair. Sites, groups and users are lowercased, while team
                    // guids are kept exactly as given.
                    if (sitesArr.Any())
                    {
                        foreach (var site in sitesArr)
                        {
                            result.Add($"SPO_{site.ToLower()}_{year}_{weekNumber}");
                        }
                    }
                    if (groupsArr.Any())
                    {
                        foreach (var group in groupsArr)
                        {
                            result.Add($"GRP_{group.ToString().ToLower()}_{year}_{weekNumber}");
                        }
                    }

                    if (teamGuidsArr.Any())
                    {
                        foreach (var teamGuid in teamGuidsArr)
                        {
                            // not lower-casing because we need exact match of  team-guid entered by user in UI, see Teams Service
                            result.Add($"Teams_{teamGuid}_{year}_{weekNumber}");
                        }
                    }
                    if (usersArr.Any())
                    {
                        foreach (var user in usersArr)
                        {
                            result.Add($"{user.ToLower()}_{year}_{weekNumber}");
                        }
                    }
                }
            }

            return result.ToList();

            int resolveWeekNumber(DateTime date) => _invariantCultureCalendar.GetWeekOfYear(
                date,
                System.Globalization.CalendarWeekRule.FirstDay,
                DayOfWeek.Monday);
        }

        /// <summary>
        /// The invariant culture's calendar keeps week numbers the same whatever the culture of the
        /// machine running the code.
        /// </summary>
        private static readonly Calendar _invariantCultureCalendar = CultureInfo.InvariantCulture.Calendar;
        private static readonly string _spoWorkload = "SharePoint";
        private static readonly string _oneDriveWorkload = "OneDrive";
        private static readonly string _teamsWorkload = "MicrosoftTeams";

        private static readonly string _azureAAdWorkload = "AzureActiveDirectory";
    }
}
