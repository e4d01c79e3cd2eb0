using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Audit.Model
{
    /// <summary>
    /// Model used for storing Audit event parsing details. This Model is temporary and is used while parsing the csv and json blobs.
    /// </summary>
    public class EventPropertyDataCollection
    {
        /// <summary>
        /// Should the processing of the event be ignored
        /// </summary>
        public bool IsIgnored { get; set; } = false;

        /// <summary>
        /// All the event properties that are found from either the .csv or .json
        /// </summary>
        public Dictionary<string, AuditEventPropertyData> EventProperties { get; set; } = new Dictionary<string, AuditEventPropertyData>();

        /// <summary>
        /// Each shortcut returns null when the property was not parsed or was dropped by
        /// CreateAuditEventPropertyData.
        /// </summary>
        public AuditEventPropertyData Operation { get => GetEventData("Operation"); }

        public AuditEventPropertyData RecordType { get => GetEventData("RecordType"); }

        public AuditEventPropertyData CreationTime { get => GetEventData("CreationTime"); }

        private AuditEventPropertyData GetEventData(string propertyName)
        {
            // A missing key returns null instead of throwing.
            return EventProperties.ContainsKey(propertyName) ? EventProperties[propertyName] : null;
        }
    }
}
