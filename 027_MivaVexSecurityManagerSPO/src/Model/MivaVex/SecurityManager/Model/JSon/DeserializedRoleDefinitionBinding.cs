/*
 * Role definition binding that carries only the role definition ID.
 */
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon
{
    public class DeserializedRoleDefinitionBinding
    {
        public int Id { get; set; }
    }
}
