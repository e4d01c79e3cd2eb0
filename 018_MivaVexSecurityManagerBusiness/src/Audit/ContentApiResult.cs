/*
 * Holds one content entry read from JSON, with Newtonsoft binding the contentId, contentUri,
 * contentType, and creation and expiration fields to these properties.
 */
using Newtonsoft.Json;
using System;

namespace MivaVex.SecurityManager.Business.Audit
{
    public class ContentApiResult
    {
        [JsonProperty(PropertyName = "contentId")]
        public string Id { get; set; }
        [JsonProperty(PropertyName = "contentUri")]
        public string Uri { get; set; }
        [JsonProperty(PropertyName = "contentType")]
        public string Type { get; set; }
        [JsonProperty(PropertyName = "contentCreated")]
        public DateTime DateCreated { get; set; }
        [JsonProperty(PropertyName = "contentExpiration")]
        public DateTime ExpirationDate { get; set; }

        /// <summary>
        /// StartTime and EndTime have no JsonProperty attribute, so Newtonsoft binds them by their
        /// own names.
        /// </summary>
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}
