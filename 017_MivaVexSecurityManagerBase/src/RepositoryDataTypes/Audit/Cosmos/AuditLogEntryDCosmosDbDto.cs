/*
 * Document shape of one audit log entry as stored in Cosmos DB and serialized with
 * Newtonsoft.Json. Several properties are written under underscore-prefixed keys (partition key,
 * normalized operation, normalized user ids, batch id), and the time-to-live is written as "ttl".
 * The ShouldSerialize methods omit the four array properties when they are null or empty. JSON
 * keys that match no property survive a read-write round trip through AdditionalData. Fields for
 * different workloads share this one type, so a given entry leaves many of them null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.Cosmos
{
    public class AuditLogEntryDCosmosDbDto
    {
        /// <summary>
        /// Gets or sets the partition key for query optimization.
        /// </summary>
        [JsonProperty("_partitionKey")]
        public string PartitionKey { get; set; }

        public DateTime CreationTime { get; set; }

        public Guid Id { get; set; }

        public string Operation { get; set; }

        [JsonProperty("_operationNormalized")]
        public string OperationNormalized { get; set; }

        public string OrganizationId { get; set; }

        public long RecordType { get; set; }

        public string ResultStatus { get; set; }

        public long? UserType { get; set; }

        public string Workload { get; set; }

        public string ClientIp { get; set; }

        public string ObjectId { get; set; }

        public string UserId { get; set; }

        /// <summary>
        /// The normalized user ids are stored as "_userIdNormalized" and "_targetUserIdNormalized",
        /// so queries over stored documents must use those key names.
        /// </summary>
        [JsonProperty("_userIdNormalized")]
        public string UserIdNormalized { get; set; }

        [JsonProperty("_targetUserIdNormalized")]
        public string TargetUserIdNormalized { get; set; }

        public ExtendedProperty[] ExtendedProperties { get; set; }

        public object[] ModifiedProperties { get; set; }

        public Actor[] Actor { get; set; }

        public string ActorContextId { get; set; }

        public string ActorIpAddress { get; set; }

        public Guid? InterSystemsId { get; set; }

        public Guid? IntraSystemId { get; set; }

        public Actor[] Target { get; set; }

        public string TargetContextId { get; set; }

        //AzureActiveDirectoryAccount specific
        public string ApplicationId { get; set; }

        //SharePoint specific
        public string Site { get; set; }

        //SharePoint specific
        public string ItemType { get; set; }

        //AzureActiveDirectoryAccount specific
        public string SourceName { get; set; }

        public string UserAgent { get; set; }

        public string MachineDomainInfo { get; set; }

        public string MachineId { get; set; }

        public string Application { get; set; }

        public string Client { get; set; }

        public string LoginStatus { get; set; }

        public string UserDomain { get; set; }

        /// <summary>
        /// Written as "ttl", the key Cosmos DB reads as a per-item time-to-live in seconds.
        /// </summary>
        [JsonProperty("ttl")]
        public int? TimeToLive { get; set; }

        //// Remove all foreign parameters excluding from C# model
        [JsonExtensionData]
        public IDictionary<string, JToken> AdditionalData { get; set; }

        /// <summary>
        /// Stored as "_auditBatchId"; it is non-nullable, so every entry always carries a batch id
        /// value.
        /// </summary>
        [JsonProperty("_auditBatchId")]
        public Guid AuditBatchId { get; set; }
        public string GroupDisplayName { get; set; }
        public Guid? GroupID { get; set; }
        public string TeamGuid { get; set; }

        /// <summary>
        /// Newtonsoft.Json calls ShouldSerialize&lt;Name&gt; before writing &lt;Name&gt;.
        /// Actor?.Length &gt; 0 is false both for null and for an empty array, so the key is
        /// omitted in both cases.
        /// </summary>
        public bool ShouldSerializeActor()
        {
            return Actor?.Length > 0;
        }

        public bool ShouldSerializeTarget()
        {
            return Target?.Length > 0;
        }

        /// <summary>
        /// ModifiedProperties and ExtendedProperties follow the same rule: null or zero-length
        /// arrays are not written.
        /// </summary>
        public bool ShouldSerializeModifiedProperties()
        {
            return ModifiedProperties?.Length > 0;
        }

        public bool ShouldSerializeExtendedProperties()
        {
            return ExtendedProperties?.Length > 0;
        }
    }
}
