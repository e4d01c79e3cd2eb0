/*
 * CSOM role assignment whose bindings arrive wrapped in a _Child_Items_ collection.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon.CSOM
{
    public class DeserializedRoleAssignment : IDeserializedRoleAssignment
    {
        /// <summary>
        /// Exposes the inner bindings list to the interface, or null when no bindings collection
        /// was returned.
        /// </summary>
        IEnumerable<DeserializedRoleDefinitionBinding> IDeserializedRoleAssignment.RoleDefinitionBindings
        {
            get
            {
                if (this.RoleDefinitionBindings != null)
                    return this.RoleDefinitionBindings.Items;

                return null;
            }
        }

        public DeserializedRoleDefinitionBindingCollection RoleDefinitionBindings { get; set; }
        public int PrincipalId { get; set; }

    }
}
