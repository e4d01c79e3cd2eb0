using Newtonsoft.Json;

namespace MivaVex.SecurityManager.Business.Audit.Helpers
{
    /// <summary>
    /// Whether the implicit flow may issue ID tokens and access tokens.
    /// </summary>
    public class ImplicitGrantSettings
    {
        [JsonProperty("enableIdTokenIssuance", NullValueHandling = NullValueHandling.Ignore)]
        public bool? EnableIdTokenIssuance { get; set; }

        [JsonProperty("enableAccessTokenIssuance", NullValueHandling = NullValueHandling.Ignore)]
        public bool? EnableAccessTokenIssuance { get; set; }
    }
}
