/*
 * Parameters for an audit log query: a time window as DateTimeOffset values, a site id, the fields
 * to return and the operation names to filter on.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.Cosmos
{
    public class CosmosAuditLogDataQuery
    {
        public DateTimeOffset StartTime { get; set; }
        public DateTimeOffset EndTime { get; set; }
        public Guid SiteId { get; set; }
        public List<string> Fields { get; set; }
        public List<string> OperationsFilter { get; set; }
    }
}
