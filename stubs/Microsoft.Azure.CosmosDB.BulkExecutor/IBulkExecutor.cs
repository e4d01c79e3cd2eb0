// Stand-in for Microsoft.Azure.CosmosDB.BulkExecutor (the Cosmos DB bulk executor library), which no
// registry here serves. The README names it. Holds the members its callers use.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Azure.CosmosDB.BulkExecutor.BulkImport;

namespace Microsoft.Azure.CosmosDB.BulkExecutor
{
    public interface IBulkExecutor
    {
        /// <summary>Reads the collection the executor writes to; call before importing.</summary>
        Task InitializeAsync();

        /// <summary>Imports the documents (objects or JSON strings) into the collection.</summary>
        Task<BulkImportResponse> BulkImportAsync(
            IEnumerable<object> documents,
            bool enableUpsert = false,
            bool disableAutomaticIdGeneration = true,
            int? maxConcurrencyPerPartitionKeyRange = null,
            int? maxInMemorySortingBatchSize = null,
            CancellationToken cancellationToken = default(CancellationToken));
    }
}
