using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MivaVex.SecurityManager.Business.Audit.Helpers
{
    /// <summary>
    /// An app role assignment as Microsoft Graph returns it: an application role of a resource
    /// service principal given to a client service principal. The properties an assignment is made
    /// with are typed; every other property read from the JSON is kept and written back as it was.
    /// </summary>
    public class AppRoleAssignment
    {
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        [JsonProperty("principalId", NullValueHandling = NullValueHandling.Ignore)]
        public string PrincipalId { get; set; }

        [JsonProperty("resourceId", NullValueHandling = NullValueHandling.Ignore)]
        public string ResourceId { get; set; }

        [JsonProperty("appRoleId", NullValueHandling = NullValueHandling.Ignore)]
        public string AppRoleId { get; set; }

        [JsonExtensionData]
        public IDictionary<string, JToken> Properties { get; set; } = new Dictionary<string, JToken>();
    }
}
