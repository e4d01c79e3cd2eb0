/*
 * JSON shape of an audit actor or target entry, read from the "ID" and "Type" keys.
 */
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.Cosmos
{
    public class Actor
    {
        [JsonProperty("ID")]
        public string Id { get; set; }

        [JsonProperty("Type")]
        public long Type { get; set; }
    }
}
