using System.Collections.Generic;
using Newtonsoft.Json;
using Microsoft.Graph;

namespace MivaVex.SecurityManager.SPO.Model.Beta
{
    /// <summary>
    /// The type TeamGuestSettings.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [JsonConverter(typeof(DerivedTypeConverter))]
    public class TeamGuestSettings
    {
        /// <summary>
        /// Gets or sets AllowCreateUpdateChannels.
        /// If set to true, guests can add and update channels. If false, guests can't add or update channels. Optional.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "allowCreateUpdateChannels" , Required = Required.Default)]
        public bool? AllowCreateUpdateChannels { get; set; }
        
        /// <summary>
        /// Gets or sets AllowDeleteChannels.
        /// If set to true, guests can delete channels. If false, guests can't delete channels. Optional.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "allowDeleteChannels" , Required = Required.Default)]
        public bool? AllowDeleteChannels { get; set; }
        
        /// <summary>
        /// Gets or sets AdditionalData.
        /// </summary>
        [JsonExtensionData(ReadData = true)]
        public IDictionary<string, object> AdditionalData { get; set; }
        
    }
}
