using Newtonsoft.Json;

namespace MivaVex.SecurityManager.SPO.Model
{
    /// <summary>
    /// One request of a batched directory call; its Id matches the answer back to it.
    /// </summary>
    public class GraphBatchRequest
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("method")]
        public string Method { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
