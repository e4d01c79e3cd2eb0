/*
 * One page of REST list items; NextLink, bound to odata.nextLink, is absent on the last page.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon
{
    public class ListItemsResponse
    {
        [JsonProperty("odata.nextLink")]
        public string NextLink { get; set; }

        public List<DeserializedListItem> value { get; set; }
    }
}
