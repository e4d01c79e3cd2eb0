/*
 * Pairs a principal with the role definitions bound to it, leaving importing bindings, deleting
 * and saving to subclasses.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Model;

namespace MivaVex.SecurityManager.SPO.Model
{
    public abstract class SPDocKitRoleAssignment
    {
        public ClientPrincipal Member { get; private set; }

        public IEnumerable<SPDocKitRoleDefinition> RoleDefinitionBindings { get; private set; }

        public SPDocKitRoleAssignment(ClientPrincipal member, IEnumerable<SPDocKitRoleDefinition> roleDefinitionBindings)
        {
            // Stored as given; the private setters keep both values fixed from outside the class
            // after construction.
            this.Member = member;
            this.RoleDefinitionBindings = roleDefinitionBindings;
        }

        public abstract void ImportRoleDefinitionBindings(IEnumerable<SPDocKitRoleDefinition> roleDefinitions);

        public abstract void DeleteObject();

        public abstract void Update();
    }
}
