using Newtonsoft.Json;

namespace MivaVex.SecurityManager.Business.Audit.Helpers
{
    /// <summary>
    /// The permissions an application asks for on one resource (an API named by its app id).
    /// </summary>
    public class RequiredResourceAccess
    {
        [JsonProperty("resourceAppId", NullValueHandling = NullValueHandling.Ignore)]
        public string ResourceAppId { get; set; }

        [JsonProperty("resourceAccess", NullValueHandling = NullValueHandling.Ignore)]
        public ResourceAccess[] ResourceAccess { get; set; }
    }
}
