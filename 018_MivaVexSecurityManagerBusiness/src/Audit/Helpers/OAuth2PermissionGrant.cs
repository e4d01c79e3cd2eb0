using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MivaVex.SecurityManager.Business.Audit.Helpers
{
    /// <summary>
    /// A delegated permission grant as Microsoft Graph returns it: the scopes (space separated
    /// names) a client service principal holds on a resource service principal. The properties a
    /// grant is made with are typed; every other property read from the JSON is kept and written
    /// back as it was.
    /// </summary>
    public class OAuth2PermissionGrant
    {
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        [JsonProperty("clientId", NullValueHandling = NullValueHandling.Ignore)]
        public string ClientId { get; set; }

        [JsonProperty("consentType", NullValueHandling = NullValueHandling.Ignore)]
        public string ConsentType { get; set; }

        [JsonProperty("resourceId", NullValueHandling = NullValueHandling.Ignore)]
        public string ResourceId { get; set; }

        [JsonProperty("scope", NullValueHandling = NullValueHandling.Ignore)]
        public string Scope { get; set; }

        [JsonExtensionData]
        public IDictionary<string, JToken> Properties { get; set; } = new Dictionary<string, JToken>();
    }
}
