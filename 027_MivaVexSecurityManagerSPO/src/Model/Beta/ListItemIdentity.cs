using Newtonsoft.Json;
using Microsoft.Graph;

namespace MivaVex.SecurityManager.SPO.Model.Beta
{
    /// <summary>
    /// The type ListItemIdentity.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ListItemIdentity
    {
        /// <summary>
        /// Gets or sets ListId.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "listId" , Required = Required.Default)]
        public string ListId { get; set; }
        
        /// <summary>
        /// Gets or sets ListItemId.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "listItemId" , Required = Required.Default)]
        public string ListItemId { get; set; }
        
        /// <summary>
        /// Gets or sets ListItemUniqueId.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "listItemUniqueId" , Required = Required.Default)]
        public string ListItemUniqueId { get; set; }
        
        /// <summary>
        /// Gets or sets SiteId.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "siteId" , Required = Required.Default)]
        public string SiteId { get; set; }
        
        /// <summary>
        /// Gets or sets SiteUrl.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "siteUrl" , Required = Required.Default)]
        public string SiteUrl { get; set; }
        
        /// <summary>
        /// Gets or sets TenantId.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "tenantId" , Required = Required.Default)]
        public string TenantId { get; set; }
        
        /// <summary>
        /// Gets or sets WebId.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "webId" , Required = Required.Default)]
        public string WebId { get; set; }
        
    }
}
