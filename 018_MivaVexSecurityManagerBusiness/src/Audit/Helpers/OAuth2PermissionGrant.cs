using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MivaVex.SecurityManager.Business.Audit.Helpers
{
    /// <summary>
    /// A delegated permission grant as Microsoft Graph returns it; every property read from the JSON is kept and written back as it was.
    /// </summary>
    public class OAuth2PermissionGrant
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Properties { get; set; } = new Dictionary<string, JToken>();
    }
}
