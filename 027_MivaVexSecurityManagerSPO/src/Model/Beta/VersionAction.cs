/*
 * Newtonsoft.Json model for a version action that keeps newVersion and keeps every other JSON
 * property in a dictionary.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.SPO.Model.Beta
{
    /// <summary>
    /// Opt-in serialization means only members marked with JsonProperty or extension data are read
    /// or written.
    /// </summary>
    [Newtonsoft.Json.JsonObject(MemberSerialization = Newtonsoft.Json.MemberSerialization.OptIn)]
    [Newtonsoft.Json.JsonConverter(typeof(Microsoft.Graph.DerivedTypeConverter))]
    public class VersionAction
    {
        /// <summary>
        /// A null NewVersion is left out when serializing.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "newVersion", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string NewVersion { get; set; }

        /// <summary>
        /// JSON keys with no matching property are stored here on read.
        /// </summary>
        [Newtonsoft.Json.JsonExtensionData(ReadData = true)]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
