/*
 * Wrapper matching CSOM child-collection JSON, whose items sit under the _Child_Items_ property.
 */
using Newtonsoft.Json;
using System.Collections.Generic; 

namespace MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon.CSOM
{
    public class DeserializedRoleAssignmentCollection
    {
        [JsonProperty("_Child_Items_")]
        public List<DeserializedRoleAssignment> Items { get; set; }
    }
}
