/*
 * Maps the contentType and status fields of one content subscription JSON entry.
 */
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.Business.Audit.Model
{
    public class ContentSubscription
    {
        [JsonProperty("contentType")]
        public string ContentType { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }
    }
}
