using System;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Business.Audit.Model
{
    /// <summary>
    /// A model used to store the result of parsing a batch of audit blobs. There are two main categories, the processed and stored events/events that should not be processed (Ignored)
    /// </summary>
    public class AuditBlobEventResult
    {
        /// <summary>
        /// Number of events processed in all of the provided blob urls.
        /// </summary>
        public int TotalEventsCount { get => HandledEvents.Sum(e => e.Value.Count); }


        /// <summary>
        /// Number of events that didn't need to be processed because they were matching the ignore criteria from the configuration file and the event did not have a site property.
        /// </summary>
        public int IgnoredEventsCount { get => IgnoredEvents.Sum(e => e.Value.Count); }


        /// <summary>
        /// Number of events that were processed and saved in the database. This is the main event type.
        /// </summary>
        public int StoredEventsCount { get => TotalEventsCount - IgnoredEventsCount; }


        /// <summary>
        /// Main storage for processed events where the key is the Operation name and the value is the stats related to occurrence of the processed event and the first and last instances.
        /// </summary>
        public Dictionary<string, AuditOperationStats> HandledEvents { get; set; } = new Dictionary<string, AuditOperationStats>(StringComparer.OrdinalIgnoreCase);


        /// <summary>
        /// Storage for ignored events where the key is the Operation name and the value is the stats related to occurrence of the ignored events and the first and last instances.
        /// </summary>
        public Dictionary<string, AuditOperationStats> IgnoredEvents { get; set; } = new Dictionary<string, AuditOperationStats>(StringComparer.OrdinalIgnoreCase); 

        /// <summary>
        /// Merged into MissingPropertiesCache by callers.
        /// </summary>
        public HashSet<AuditBlobMissingProperty> MissingProperties { get; set; } = new HashSet<AuditBlobMissingProperty>();
    }
}
