/*
 * Two optional timestamps of an item activity, for Json.NET. With opt-in serialization only
 * members marked JsonProperty are read or written, so any property added here needs the attribute
 * too.
 */
using System;
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.SPO.Model.Beta
{
    /// <summary>
    /// The type ItemActivityTimeSet.
    /// Temporal properties of an item activity.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ItemActivityTimeSet
    {
        /// <summary>
        /// May be missing from the JSON, and a null is skipped when writing.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "observedDateTime" , Required = Required.Default)]
        public DateTimeOffset? ObservedDateTime { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "recordedDateTime" , Required = Required.Default)]
        public DateTimeOffset? RecordedDateTime { get; set; }
    }
}
