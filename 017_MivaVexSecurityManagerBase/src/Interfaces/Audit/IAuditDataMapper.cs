/*
 * Turns raw audit query entries and index values into typed audit data.
 */
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.Cosmos;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.Interfaces.Audit
{
    public interface IAuditDataMapper
    {
        object TransformRawIndexValue(string propertyName, object propertyValue);
        /// <summary>
        /// TAuditData must derive from AuditData and have a parameterless constructor, so
        /// implementations can create instances themselves.
        /// </summary>
        List<TAuditData> ConvertRawAuditResultsToAuditData<TAuditData>(IEnumerable<CosmosAuditLogQueryResultEntry> entries, bool getAdditionalInfos) where TAuditData : AuditData, new();
    }
}
