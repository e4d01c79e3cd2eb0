/*
 * Pairs a CSOM RoleAssignment with its member and bindings. DeleteObject and Update each commit at
 * once through ExecuteQueryCustomMivaVex, while ImportRoleDefinitionBindings only queues its
 * change for the next query, such as the one in Update. The member-only constructor leaves no CSOM
 * assignment behind, so these three members need an instance built by the first constructor.
 */
using System.Collections.Generic;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.SPO.RestAPI;
using MivaVex.SecurityManager.SPO.Utils;

namespace MivaVex.SecurityManager.SPO.Model
{
    public class ClientRoleAssignment : SPDocKitRoleAssignment
    {
        #region Fields
        private RoleAssignment _roleAssignment;
        #endregion

        #region Constructors
        public ClientRoleAssignment(RoleAssignment roleAssignment, ClientPrincipal member,
            IEnumerable<SPDocKitRoleDefinition> roleDefinitionBindings):base(member,roleDefinitionBindings)
        {
            _roleAssignment = roleAssignment;
        }

        public ClientRoleAssignment(ClientPrincipal member):base(member,new List<SPDocKitRoleDefinition>())
        {
            
        }
        #endregion

        #region Class Methods and properties
        public override void ImportRoleDefinitionBindings(IEnumerable<SPDocKitRoleDefinition> roleDefinitions)
        {
            // The collection is created on the assignment's own context. Each entry must be a
            // ClientRoleDefinition, because the as-cast yields null for any other type and the
            // member access then throws.
            RoleDefinitionBindingCollection rdbc = new RoleDefinitionBindingCollection(_roleAssignment.Context);
            foreach (SPDocKitRoleDefinition roleDefinition in roleDefinitions)
            {
                rdbc.Add((roleDefinition as ClientRoleDefinition).RoleDefinition);
            }

            _roleAssignment.ImportRoleDefinitionBindings(rdbc);
        }

        #endregion

        public override void DeleteObject()
        {
            _roleAssignment.DeleteObject();
            _roleAssignment.Context.ExecuteQueryCustomMivaVex();
        }

        public override void Update()
        {
            _roleAssignment.Update();
            _roleAssignment.Context.ExecuteQueryCustomMivaVex();
        }
    }
}
