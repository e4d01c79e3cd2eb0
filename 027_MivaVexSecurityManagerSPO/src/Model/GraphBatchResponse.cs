/*
 * Holds one entry of a batched reply: a string id, an integer status, and body and headers kept as
 * raw JObject trees.
 */
using Newtonsoft.Json.Linq;

namespace MivaVex.SecurityManager.SPO.Model
{
    public class GraphBatchResponse
    {
        public string Id { get; set; }

        public int Status { get; set; }

        public JObject Body { get; set; }

        public JObject Headers { get; set; }
    }
}
