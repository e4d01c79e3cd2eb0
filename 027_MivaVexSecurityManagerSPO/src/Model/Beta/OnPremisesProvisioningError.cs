using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Microsoft.Graph;

namespace MivaVex.SecurityManager.SPO.Model.Beta
{
    /// <summary>
    /// The type OnPremisesProvisioningError.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [JsonConverter(typeof(DerivedTypeConverter))]
    public class OnPremisesProvisioningError
    {
        /// <summary>
        /// Gets or sets Value.
        /// Value of the property that caused the error.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "value" , Required = Required.Default)]
        public string Value { get; set; }
        
        /// <summary>
        /// Gets or sets Category.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "category" , Required = Required.Default)]
        public string Category { get; set; }
        
        /// <summary>
        /// Gets or sets PropertyCausingError.
        /// Name of the property on the resource that caused the error.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "propertyCausingError" , Required = Required.Default)]
        public string PropertyCausingError { get; set; }
        
        /// <summary>
        /// Gets or sets OccurredDateTime.
        /// Timestamp of when the error occurred.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "occurredDateTime" , Required = Required.Default)]
        public DateTimeOffset? OccurredDateTime { get; set; }
        
        /// <summary>
        /// Gets or sets AdditionalData.
        /// </summary>
        [JsonExtensionData(ReadData = true)]
        public IDictionary<string, object> AdditionalData { get; set; }
        
    }
}
