using System.Collections.Generic;
using Newtonsoft.Json;
using Microsoft.Graph;

namespace MivaVex.SecurityManager.SPO.Model.Beta
{
    /// <summary>
    /// The type PublicationFacet.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [JsonConverter(typeof(DerivedTypeConverter))]
    public class PublicationFacet
    {
        /// <summary>
        /// Gets or sets Level.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "level" , Required = Required.Default)]
        public string Level { get; set; }
        
        /// <summary>
        /// Gets or sets VersionId.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "versionId" , Required = Required.Default)]
        public string VersionId { get; set; }
        
        /// <summary>
        /// Gets or sets AdditionalData.
        /// </summary>
        [JsonExtensionData(ReadData = true)]
        public IDictionary<string, object> AdditionalData { get; set; }
        
    }
}
