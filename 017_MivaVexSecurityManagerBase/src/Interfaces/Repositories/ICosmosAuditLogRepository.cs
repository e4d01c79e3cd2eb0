/*
 * Writes audit entries to Azure Cosmos DB one at a time or in bulk, and runs caller-built
 * QueryDefinition queries against them.
 */
namespace MivaVex.SecurityManager.Base.Interfaces.Repositories
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    using Microsoft.Azure.Cosmos;

    using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.Cosmos;

    public interface ICosmosAuditLogRepository
    {
        Task AddEntry(CosmosAuditLogEntry entry);

        Task AddEntries(IEnumerable<CosmosAuditLogEntry> entries);

        /// <summary>
        /// Only the query takes a CancellationToken; the two writes do not.
        /// </summary>
        Task<List<CosmosAuditLogQueryResultEntry>> FindEntries(QueryDefinition query, CancellationToken cancellationToken, int? maxResultsToReturn = null);
    }
}
