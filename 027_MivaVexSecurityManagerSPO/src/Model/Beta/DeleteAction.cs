using System.Collections.Generic;
using Newtonsoft.Json;
using Microsoft.Graph;

namespace MivaVex.SecurityManager.SPO.Model.Beta
{
    /// <summary>
    /// The type DeleteAction.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [JsonConverter(typeof(DerivedTypeConverter))]
    public class DeleteAction
    {
        /// <summary>
        /// Gets or sets Name.
        /// Represents the snapshot of the name of the removed resource. This field will only be populated when the resource is a file or a folder.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "name" , Required = Required.Default)]
        public string Name { get; set; }
        
        /// <summary>
        /// Gets or sets ObjectType.
        /// Represents the type of resource that was removed. Either a file or a folder.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "objectType" , Required = Required.Default)]
        public string ObjectType { get; set; }
        
        /// <summary>
        /// Gets or sets AdditionalData.
        /// </summary>
        [JsonExtensionData(ReadData = true)]
        public IDictionary<string, object> AdditionalData { get; set; }
        
    }
}
