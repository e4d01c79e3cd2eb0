using Newtonsoft.Json;

namespace MivaVex.SecurityManager.Business.Audit.Helpers
{
    /// <summary>
    /// The web API an application exposes: its scopes and the client applications allowed to use them without consent.
    /// </summary>
    public class Api
    {
        [JsonProperty("oauth2PermissionScopes", NullValueHandling = NullValueHandling.Ignore)]
        public Oauth2PermissionScope[] Oauth2PermissionScopes { get; set; }

        [JsonProperty("preAuthorizedApplications", NullValueHandling = NullValueHandling.Ignore)]
        public PreAuthorizedApplication[] PreAuthorizedApplications { get; set; }
    }
}
