/*
 * Audit log entry with the same fields as AuditLogEntryDCosmosDbDto, but under default property
 * names. It has no underscore-prefixed keys, no ttl, no TeamGuid and no ShouldSerialize methods,
 * and it adds IsEntryIgnoredByPoint. As in the DTO, JSON keys matching no property are collected
 * in AdditionalData on read and written back as top-level keys on write.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.Cosmos
{
    public class CosmosAuditLogEntry
    {
        public DateTime CreationTime { get; set; }

        public Guid Id { get; set; }

        public string Operation { get; set; }

        public string OperationNormalized { get; set; }

        public string OrganizationId { get; set; }

        public long RecordType { get; set; }

        public string ResultStatus { get; set; }

        public long? UserType { get; set; }

        public string Workload { get; set; }

        public string ClientIp { get; set; }

        public string ObjectId { get; set; }

        public string UserId { get; set; }

        public string UserIdNormalized { get; set; }

        public string TargetUserIdNormalized { get; set; }

        /// <summary>
        /// ExtendedProperties holds name/value string pairs. ModifiedProperties is an untyped
        /// object[], so after Newtonsoft deserialization each element keeps the JSON's own shape as
        /// a JToken.
        /// </summary>
        public ExtendedProperty[] ExtendedProperties { get; set; }

        public object[] ModifiedProperties { get; set; }

        /// <summary>
        /// Actor and Target both hold Actor entries, each with a string ID and a numeric Type.
        /// </summary>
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

        //Remove all foreign parameters excluding from C# model
        [JsonExtensionData]
        public IDictionary<string, JToken> AdditionalData { get; set; }

        /// <summary>
        /// Unlike GroupID and the two system ids, this Guid is non-nullable, so it always has a
        /// value.
        /// </summary>
        public Guid AuditBatchId { get; set; }

        public string GroupDisplayName { get; set; }
        public Guid? GroupID { get; set; }
        /// <summary>
        /// Has no JSON renaming and defaults to false when the key is absent.
        /// </summary>
        public bool IsEntryIgnoredByPoint { get; set; }
    }
}
