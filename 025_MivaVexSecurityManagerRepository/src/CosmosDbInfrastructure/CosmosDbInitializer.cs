/*
 * Creates the Cosmos DB database and its containers if they are missing, and can drop and recreate
 * the audit log and computed usage containers. Init runs in a fixed order: the database comes
 * first because every container step looks it up by DatabaseId, then the audit log, usage and
 * remaining containers. The audit log entries container gets an indexing policy built from the
 * supplied property settings. Every other container takes the default policy. All work goes
 * through the non-bulk client from the accessor.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Collections.Generic;
using Microsoft.Azure.Cosmos;
using Microsoft.Azure.Cosmos.Fluent;
using System.Collections.Concurrent;
using Microsoft.Extensions.Options;
using MivaVex.SecurityManager.Base.Audit;
using MivaVex.SecurityManager.Base.Audit.Model;

namespace MivaVex.SecurityManager.Repository.CosmosDbInfrastructure
{
    /// <summary>
    ///  Instantiates a reference to a database and sets up initial container structure
    /// </summary>
    public class CosmosDbInitializer : ICosmosDbInitializer
    {
        private readonly CosmosClient _client;
        private readonly CosmosDbOptions _options;

        public CosmosDbInitializer(ICosmosDbAccessor cosmosDbAccessor, IOptions<CosmosDbOptions> options)
        {
            _client = cosmosDbAccessor.GetClient();
            _options = options.Value;
        }

        public async Task Init(List<ManagementConfigurationPropSettings> auditLogsPropertiesList)
        {
            // Throughput is set on the database, so containers created here without their own
            // throughput share it. The value is only applied when the database is newly created.
            await _client.CreateDatabaseIfNotExistsAsync(_options.DatabaseId, _options.Throughput);
            await initAuditLogContainers(auditLogsPropertiesList);
            await initComputedUsageContainer();
            await initAdditionalContainers();
        }

        /// <summary>
        /// Additional containers - Do not require indexing overrides
        /// </summary>
        /// <returns></returns>
        private async Task initAdditionalContainers()
        {
            var db = _client.GetDatabase(_options.DatabaseId);
            await db.CreateContainerIfNotExistsAsync("AdObjects", "/_partitionKey");
            await db.CreateContainerIfNotExistsAsync("Reports", "/_partitionKey");
            await db.CreateContainerIfNotExistsAsync("Hangfire", "/type");
            await db.CreateContainerIfNotExistsAsync("RawGraphResourceObjects", "/_partitionKey");
            await db.CreateContainerIfNotExistsAsync("Sites", "/_partitionKey");
        }

        private async Task initComputedUsageContainer()
        {
            var db = _client.GetDatabase(_options.DatabaseId);
            await db.CreateContainerIfNotExistsAsync("ComputedUsageData", "/_partitionKey");
            await db.CreateContainerIfNotExistsAsync("TeamsActivityData", "/_partitionKey");
        }

        /// <summary>
        /// Only ComputedUsageData is dropped. TeamsActivityData, which initComputedUsageContainer
        /// also creates, is left as it is, and its create call then does nothing.
        /// </summary>
        private async Task deleteComputedUsageContainer()
        {
            var db = _client.GetDatabase(_options.DatabaseId);
            try
            {
                await db.GetContainer("ComputedUsageData").DeleteContainerAsync();
            }
            catch (CosmosException e) when (e.StatusCode == HttpStatusCode.NotFound)
            {
                // nothing to delete
            }
        }

        /// <summary>
        /// Drops both audit log containers and recreates them, so the indexing policy is rebuilt
        /// from the given property list. The deletion is awaited before the create runs.
        /// </summary>
        public async Task ResetAuditLogData(List<ManagementConfigurationPropSettings> auditLogsPropertiesList)
        {
            await deleteAuditLogContainers();
            await initAuditLogContainers(auditLogsPropertiesList);
        }

        public async Task ResetComputedUsageData()
        {
            await deleteComputedUsageContainer();
            await initComputedUsageContainer();
        }

        /// <summary>
        /// Creates audit log containers with indexing policy optimizations to improve query performance
        /// </summary>
        /// <returns></returns>
        private async Task initAuditLogContainers(List<ManagementConfigurationPropSettings> auditLogsPropertiesList)
        {
            var db = _client.GetDatabase(_options.DatabaseId);
            await db.CreateContainerIfNotExistsAsync("ContentBlobs", "/_partitionKey");
            var auditLogEntriesContainerBuilder = db.DefineContainer("AuditLogEntriesV2", "/_partitionKey");

            // Define Indexing Policies to improve query performance
            // Include just the fields we are interested in.
            buildIndexingPolicyDefinition(auditLogsPropertiesList, auditLogEntriesContainerBuilder);

            // If the container already exists, this returns it without applying the policy above,
            // so a changed property list only takes effect after ResetAuditLogData.
            await auditLogEntriesContainerBuilder.CreateIfNotExistsAsync();
        }

        private async Task deleteAuditLogContainers()
        {
            var db = _client.GetDatabase(_options.DatabaseId);
            // No NotFound handling here: if either container is missing, the CosmosException
            // propagates. When ContentBlobs is missing, AuditLogEntriesV2 is not deleted.
            await db.GetContainer("ContentBlobs").DeleteContainerAsync();
            await db.GetContainer("AuditLogEntriesV2").DeleteContainerAsync();
        }

        private void buildIndexingPolicyDefinition(List<ManagementConfigurationPropSettings> auditLogsPropertiesList, ContainerBuilder containerBuilder)
        {
            var indexingPolicyDefinition = containerBuilder
                .WithIndexingPolicy()
                .WithAutomaticIndexing(true)
                .WithIndexingMode(IndexingMode.Consistent);
            var changedPathsBuilder = indexingPolicyDefinition.WithIncludedPaths();

            foreach (var config in auditLogsPropertiesList)
            {
                // Only properties that are both stored and indexed add a path. Properties with
                // Store false or Index NotIndex stay covered by the catch-all exclusion below.
                if (config.Store && config.Index != ManagementConfigurationPropIndexEnum.NotIndex)
                {
                    // Paths are camel-cased.
                    var normPath = config.Name;
                    if (string.Equals(normPath, "Id", StringComparison.OrdinalIgnoreCase))
                    {
                        continue; // Already indexed by Cosmos DB
                    }
                    if (string.Equals(normPath, "Operation", StringComparison.OrdinalIgnoreCase))
                    {
                        normPath = "_operationNormalized";
                    }
                    else if (string.Equals(normPath, "UserId", StringComparison.OrdinalIgnoreCase))
                    {
                        normPath = "_userIdNormalized";
                    }
                    else if (string.Equals(normPath, "AuditBatchId", StringComparison.OrdinalIgnoreCase))
                    {
                        normPath = "_auditBatchId";
                    }

                    changedPathsBuilder.Path($"/{normPath.FirstCharToLower()}/*");                    
                }
            }

            // Added regardless of the property list, so partition key and target user paths stay
            // indexed even when the list is empty.
            changedPathsBuilder.Path("/_partitionKey/*");

            changedPathsBuilder.Path("/_targetUserIdNormalized/*");

            changedPathsBuilder.Attach();

            indexingPolicyDefinition.WithExcludedPaths()
                .Path("/*")
                .Attach();

            // Attach hands the finished policy back to the container builder; this must happen
            // before the caller runs CreateIfNotExistsAsync.
            indexingPolicyDefinition.Attach();
        }
    }
}
