// Stand-in for Microsoft.Azure.CosmosDB.BulkExecutor (the Cosmos DB bulk executor library), which no
// registry here serves. The README names it. Documents that failed to import, as JSON strings, with
// the exception that failed them.
using System;
using System.Collections.Generic;

namespace Microsoft.Azure.CosmosDB.BulkExecutor.BulkImport
{
    public class BulkImportFailure
    {
        public BulkImportFailure(Exception bulkImportFailureException)
        {
            BulkImportFailureException = bulkImportFailureException;
        }

        public List<object> DocumentsFailedToImport { get; } = new List<object>();

        public Exception BulkImportFailureException { get; }
    }
}
