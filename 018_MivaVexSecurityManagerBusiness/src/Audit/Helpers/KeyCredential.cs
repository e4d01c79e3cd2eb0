using System;
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.Business.Audit.Helpers
{
    /// <summary>
    /// A certificate registered on an application; CustomKeyIdentifier and Key are sent and read as base64.
    /// </summary>
    public class KeyCredential
    {
        [JsonProperty("customKeyIdentifier", NullValueHandling = NullValueHandling.Ignore)]
        public byte[] CustomKeyIdentifier { get; set; }

        [JsonProperty("key", NullValueHandling = NullValueHandling.Ignore)]
        public byte[] Key { get; set; }

        [JsonProperty("keyId", NullValueHandling = NullValueHandling.Ignore)]
        public Guid KeyId { get; set; }

        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        [JsonProperty("usage", NullValueHandling = NullValueHandling.Ignore)]
        public string Usage { get; set; }
    }
}
