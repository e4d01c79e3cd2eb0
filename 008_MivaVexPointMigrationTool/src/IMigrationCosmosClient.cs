/*
 * Contract for the migration's Cosmos DB client: one call sets up its bulk executor, the other
 * bulk-imports audit log entries and returns the bulk import response.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Azure.CosmosDB.BulkExecutor.BulkImport;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.Cosmos;

namespace MivaVex.Point.MigrationTool
{
    internal interface IMigrationCosmosClient
    {
        Task InitializeExecutor();
        
        Task<BulkImportResponse> AddEntries(IEnumerable<CosmosAuditLogEntry> entries);
    }
}
