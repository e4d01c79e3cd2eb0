/*
 * Defines the common contract for a SharePoint object that carries its own permissions: identity
 * and URLs, a per-user permission check, reading and editing role assignments, resolving
 * principals, reaching the owning site collection and web, and breaking or restoring inheritance.
 * Each implementation also supplies its own disposal.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.SPO.Enums;

namespace MivaVex.SecurityManager.SPO.Model
{
    public abstract class ClientSecurableObject : BaseClientObject, IDisposable
    {
        public abstract Guid ID { get; }

        public abstract bool HasUniqueRoleAssignments { get; }

        public abstract bool DoesUserHavePermissions(ClientUser user, BasePermissionsEnum permissions);

        public abstract string AbsoluteUrl { get; }
    
        public abstract string Title { get; }

        /// <summary>
        /// Defaults to AbsoluteUrl, so a subclass overrides this only when the address for viewing
        /// the object differs from its absolute address.
        /// </summary>
        public virtual string ViewUrl => AbsoluteUrl;

        public abstract IEnumerable<SPDocKitRoleAssignment> RoleAssignments { get; }

        public abstract void RemoveRoleAssignmentsById(ClientPrincipal principal);

        public abstract void RemoveRoleAssignmentsFromCurrentScopeOnly(ClientPrincipal principal);

        public abstract void AddRoleAssignment(SPDocKitRoleAssignment roleAssignment);

        public abstract void AddRoleAssignment(ClientPrincipal principal, List<SPDocKitRoleDefinition> roles);

        public abstract void RemoveRoleDefinitionFromRoleAssigment(SPDocKitRoleDefinition roleDefinition,
            SPDocKitRoleAssignment roleAssignment, ClientPrincipal principal);
        
        public abstract ClientPrincipal ResolvePrincipal(int principalSpID, PrincipalTypeEnum principalType);

        public abstract ClientSite SiteCollection { get; }

        public abstract ClientWeb CurrentWeb { get; }

        /// <summary>
        /// Declared abstract, so each subclass provides its own cleanup to meet IDisposable.
        /// </summary>
        public abstract void Dispose();

        public abstract void BreakRoleInheritance(bool copyRoleDefinitions);

        public abstract void RestoreRoleInheritance();
    }
}
