using Newtonsoft.Json;

namespace MivaVex.SecurityManager.Business.Audit.Helpers
{
    /// <summary>
    /// The addresses of an application's privacy statement and terms of service.
    /// </summary>
    public class Info
    {
        [JsonProperty("privacyStatementUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string PrivacyStatementUrl { get; set; }

        [JsonProperty("termsOfServiceUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string TermsOfServiceUrl { get; set; }
    }
}
