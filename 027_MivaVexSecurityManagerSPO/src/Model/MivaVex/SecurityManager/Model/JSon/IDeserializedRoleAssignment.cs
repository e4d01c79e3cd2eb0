/*
 * Principal ID with its role definition bindings, held as concrete
 * DeserializedRoleDefinitionBinding objects.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon
{
    public interface IDeserializedRoleAssignment
    {
        IEnumerable<DeserializedRoleDefinitionBinding> RoleDefinitionBindings { get; }
        int PrincipalId { get; }
    }
}
