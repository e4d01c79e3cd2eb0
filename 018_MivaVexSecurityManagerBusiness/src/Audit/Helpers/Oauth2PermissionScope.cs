using System;
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.Business.Audit.Helpers
{
    /// <summary>
    /// A delegated scope an application's API exposes.
    /// </summary>
    public class Oauth2PermissionScope
    {
        [JsonProperty("adminConsentDescription", NullValueHandling = NullValueHandling.Ignore)]
        public string AdminConsentDescription { get; set; }

        [JsonProperty("adminConsentDisplayName", NullValueHandling = NullValueHandling.Ignore)]
        public string AdminConsentDisplayName { get; set; }

        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public Guid Id { get; set; }

        [JsonProperty("isEnabled", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsEnabled { get; set; }

        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        [JsonProperty("userConsentDescription", NullValueHandling = NullValueHandling.Ignore)]
        public string UserConsentDescription { get; set; }

        [JsonProperty("userConsentDisplayName", NullValueHandling = NullValueHandling.Ignore)]
        public string UserConsentDisplayName { get; set; }

        [JsonProperty("value", NullValueHandling = NullValueHandling.Ignore)]
        public string Value { get; set; }
    }
}
