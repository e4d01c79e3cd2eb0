// Stand-in for Microsoft.Azure.CosmosDB.BulkExecutor (the Cosmos DB bulk executor library), which no
// registry here serves. The README names it. The outcome of one BulkImportAsync call.
using System.Collections.Generic;

namespace Microsoft.Azure.CosmosDB.BulkExecutor.BulkImport
{
    public class BulkImportResponse
    {
        public long NumberOfDocumentsImported { get; internal set; }

        public double TotalRequestUnitsConsumed { get; internal set; }

        /// <summary>Documents the server refused as bad input (no id, malformed, too large).</summary>
        public List<object> BadInputDocuments { get; } = new List<object>();

        /// <summary>Documents that failed for another reason, grouped by the exception they met.</summary>
        public List<BulkImportFailure> FailedImports { get; } = new List<BulkImportFailure>();
    }
}
