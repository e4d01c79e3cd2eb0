/*
 * REST role assignment that pairs a principal ID with a plain list of role definition bindings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon
{
    public class DeserializedRoleAssignment : IDeserializedRoleAssignment
    {
        /// <summary>
        /// The interface gets this same list, or null when the response had no bindings.
        /// </summary>
        IEnumerable<DeserializedRoleDefinitionBinding> IDeserializedRoleAssignment.RoleDefinitionBindings
        {
            get
            {
                return this.RoleDefinitionBindings;
            }
        }

        public List<DeserializedRoleDefinitionBinding> RoleDefinitionBindings { get; set; }

        public int PrincipalId { get; set; }

    }
}
