/*
 * Holds Cosmos DB connection, database and throttling retry settings, plus a shared instance whose
 * key is read from the key vault.
 */
using MivaVex.SecurityManager.Base.SaaSComponents;
using static MivaVex.SecurityManager.Base.AppConstants;

namespace MivaVex.SecurityManager.Repository.CosmosDbInfrastructure
{
    public class CosmosDbOptions
    {
        /// <summary>
        /// The first call builds and caches the instance, reading the key through keyVaultManager
        /// once. Later calls return the cached object and ignore the argument.
        /// </summary>
        public static CosmosDbOptions GetInstance(IAzureKeyVaultManager keyVaultManager) {
            if (_instance == null) {
                _instance = new CosmosDbOptions()
                {
                    Endpoint = CosmosDbUrl,
                    Key = keyVaultManager.GetSecretValue(CosmosDbKeyName),
                    DatabaseId = CosmosPointDatabaseId,
                    Throughput = 1200,
                };
            }
            return _instance;
        }
        private static CosmosDbOptions _instance;

        /// <summary>
        /// Defaults give bulk work a far longer retry budget than other operations: up to 600
        /// seconds and 40000 attempts, against 120 seconds and 18.
        /// </summary>
        public CosmosDbOptions()
        {
            this.MaxBulkThrottleRetryWaitTimeSeconds = 600;
            this.MaxBulkThrottleRetryAttempts = 40000;
            // Set passive values which apply to all other operations
            this.MaxThrottleRetryWaitTimeSeconds = 120;
            this.MaxThrottleRetryAttempts = 18;

            this.ImportAuditLogContentWithBulk = true;
        }

        public string Endpoint { get; set; }

        public string Key { get; set; }

        public string DatabaseId { get; set; }
        
        public bool ImportAuditLogContentWithBulk { get; set; }
        public int MaxBulkThrottleRetryWaitTimeSeconds { get; set; }
        public int MaxBulkThrottleRetryAttempts { get; set; }

        public int MaxThrottleRetryWaitTimeSeconds { get; set; }
        public int MaxThrottleRetryAttempts { get; set; }

        public int Throughput { get; set; }

        /// <summary>
        /// Nullable, so a missing value is distinct from zero days.
        /// </summary>
        public int? AuditLogRetentionInDays { get; set; }
    }
}
