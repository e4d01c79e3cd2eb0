/*
 * Wrapper matching CSOM's role definition binding collection, whose entries sit under the
 * _Child_Items_ property.
 */
using Newtonsoft.Json;
using System.Collections.Generic; 

namespace MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon.CSOM
{
    public class DeserializedRoleDefinitionBindingCollection
    {
        [JsonProperty("_Child_Items_")]
        public List<DeserializedRoleDefinitionBinding> Items { get; set; }
    }
}
