using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Alerts.Filters.Filterables;
using MivaVex.SecurityManager.Base.Enums.Alerts;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes
{
    /// <summary>
    /// One audit log record. Typed columns are properties; every other column read from the log
    /// store lands in Fields under its own name.
    /// </summary>
    public class AuditData : IActorUserFilterable
    {
        public Dictionary<string, object> Fields { get; set; } = new Dictionary<string, object>();

        public string Id { get; set; }
        public DateTime CreationTime { get; set; }
        public string UserId { get; set; }
        public string ClientIp { get; set; }
        public string ObjectId { get; set; }
        public string SourceFileName { get; set; }
        public string Item { get; set; }
        public string Details { get; set; }
        /// <summary>
        /// JSON array of the changed properties, as the log store keeps it.
        /// </summary>
        public string ModifiedProperties { get; set; }

        /// <summary>
        /// The operation name as mapped by the log store.
        /// </summary>
        public string Operation { get; set; }
        /// <summary>
        /// The operation name as Microsoft 365 reported it, when the store keeps it apart.
        /// </summary>
        public string OperationOriginal { get; set; }

        /// <summary>
        /// The reported operation name, or the mapped one when the reported one is missing.
        /// </summary>
        public string RealOperationName => string.IsNullOrEmpty(OperationOriginal) ? Operation : OperationOriginal;

        public string ActorUser => UserId;

        /// <summary>
        /// Unknown here; records that carry tenant context tell internal from guest actors.
        /// </summary>
        public virtual AuditEventUserTypeEnum ActorUserType => AuditEventUserTypeEnum.Unknown;

        /// <summary>
        /// True when the record's operation is the given one, ignoring case.
        /// </summary>
        public bool IsOperation(string operation)
        {
            return string.Equals(RealOperationName, operation, StringComparison.OrdinalIgnoreCase);
        }
    }
}
