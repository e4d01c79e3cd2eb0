using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.SPO.Enums;
using MivaVex.SecurityManager.SPO.Exceptions;
using MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.SPO.Model
{
    /// <summary>
    /// Base class for SharePoint client objects
    /// </summary>
    public abstract class BaseClientObject
    {
        /// <summary>
        /// Identity of this client object
        /// </summary>
        public abstract ClientObjectIdentity ObjectIdentity { get; }

        #region PRIVATE METHODS

        /// <summary>
        /// Collects all role assigments for supplied collection: deserialized previously loaded/serialized JSON
        /// </summary>
        /// <param name="roleAssignmentCollection">Collection of role assignments to be read</param>
        /// <returns>Collection of ClientRoleAssignment objects</returns>
        internal static List<SPDocKitRoleAssignment> getSPDocKitRoleAssignments(IEnumerable<IDeserializedRoleAssignment> roleAssignmentCollection, ClientContext context, IClientObjectCache objectCache)
        {
            // Returns an empty list rather than null when the input is null, so callers can always
            // enumerate the result.
            List<SPDocKitRoleAssignment> retVal = new List<SPDocKitRoleAssignment>();
            if (roleAssignmentCollection == null) { return retVal; }
            try
            {
                foreach (var spRoleAssingment in roleAssignmentCollection)
                {
                    List<SPDocKitRoleDefinition> roleDefinitions = new List<SPDocKitRoleDefinition>();
                    foreach (var spRoleDefinition in spRoleAssingment.RoleDefinitionBindings)
                    {
                        ClientRoleDefinition roleDefinition = null;
                        // Deserialized assignments carry only ids, so they can only be resolved
                        // through the cache; any profile other than LoadProcess throws.
                        if (SharePointClientProfileScope.LoadProfile == ClientLoadProfileEnum.LoadProcess)
                        {
                            //      Use cache
                            roleDefinition = new ClientRoleDefinition(objectCache.GetRoleDefinitionFromCache(spRoleDefinition.Id));
                        }
                        else { throw new InvalidLoadProfileException(); }
                        roleDefinitions.Add((SPDocKitRoleDefinition)roleDefinition);
                    }
                    ClientPrincipal principal = null;
                    if (SharePointClientProfileScope.LoadProfile == ClientLoadProfileEnum.LoadProcess)
                    {
                        //      Read from cache
                        var cachedPrincipal = objectCache.GetPrincipalFromCacheById(spRoleAssingment.PrincipalId);
                        if (cachedPrincipal is ClientUser clientUser)
                        {
                            principal = clientUser;
                        }
                        else if (cachedPrincipal is ClientGroup clientGroup)
                        {
                            principal = clientGroup;
                        }
                        else { throw new InvalidOperationException(); /* SHOULD NEVER OCCUR */ }
                    }
                    else { throw new InvalidLoadProfileException(); }
                    // There is no live server object behind a deserialized assignment, so null is
                    // passed in its place.
                    retVal.Add((SPDocKitRoleAssignment)new ClientRoleAssignment(null, principal, roleDefinitions));
                }
            }
            catch (Exception ex) { LogManager.WriteException(ex); throw; }
            return retVal;
        }
        /// <summary>
        /// Collects all role assigments for supplied collection
        /// </summary>
        /// <param name="roleAssignmentCollection">Collection of role assignments to be read</param>
        /// <returns>Collection of ClientRoleAssignment objects</returns>
        internal static List<SPDocKitRoleAssignment> getSPDocKitRoleAssignments(RoleAssignmentCollection roleAssignmentCollection, ClientContext context, IClientObjectCache objectCache)
        {
            List<SPDocKitRoleAssignment> retVal = new List<SPDocKitRoleAssignment>();
            try
            {
                // Enumerating requires the collection to have been loaded on the context
                // beforehand; an unloaded collection makes the SharePoint client throw, which the
                // catch below logs and passes on.
                foreach (var spRoleAssingment in roleAssignmentCollection)
                {
                    List<SPDocKitRoleDefinition> roleDefinitions = new List<SPDocKitRoleDefinition>();
                    foreach (var spRoleDefinition in spRoleAssingment.RoleDefinitionBindings)
                    {
                        ClientRoleDefinition roleDefinition = null;
                        // In LoadProcess mode role definitions come from the cache by id;
                        // otherwise the bound server object is wrapped directly.
                        if (SharePointClientProfileScope.LoadProfile == ClientLoadProfileEnum.LoadProcess)
                        {
                            //      Use cache
                            roleDefinition = new ClientRoleDefinition(objectCache.GetRoleDefinitionFromCache(spRoleDefinition.Id));
                        }
                        else
                        {
                            roleDefinition = new ClientRoleDefinition(spRoleDefinition);
                        }
                        roleDefinitions.Add((SPDocKitRoleDefinition)roleDefinition);
                    }
                    ClientPrincipal principal = null;
                    // Member is only used when it was loaded, so that reading it does not throw
                    // when it was left out of the query.
                    if (spRoleAssingment.IsObjectPropertyInstantiated("Member") && spRoleAssingment.Member is User)
                    {
                        ClientUser clientUser = null;
                        if (SharePointClientProfileScope.LoadProfile == ClientLoadProfileEnum.LoadProcess)
                        {
                            //      Read from cache
                            clientUser = objectCache.GetUserFromCacheById(spRoleAssingment.Member.Id);
                        }
                        else
                        {
                            clientUser = new ClientUser(spRoleAssingment.Member as User, context);
                        }
                        principal = clientUser;
                    }
                    else if (spRoleAssingment.IsObjectPropertyInstantiated("Member") && spRoleAssingment.Member is Group)
                    {
                        ClientGroup clientGroup;
                        if (SharePointClientProfileScope.LoadProfile == ClientLoadProfileEnum.LoadProcess)
                        {
                            //      Read from cache
                            clientGroup = objectCache.GetGroupFromCacheById(spRoleAssingment.Member.Id);
                        }
                        else {
                            clientGroup = new ClientGroup(spRoleAssingment.Member as Group, context);
                        }
                        principal = clientGroup;
                    }
                    else if (SharePointClientProfileScope.LoadProfile == ClientLoadProfileEnum.LoadProcess)
                    {
                        //      Read from cache
                        var cachedPrincipal = objectCache.GetPrincipalFromCacheById(spRoleAssingment.PrincipalId);
                        if (cachedPrincipal is ClientUser clientUser)
                        {
                            principal = clientUser;
                        }
                        else if (cachedPrincipal is ClientGroup clientGroup)
                        {
                            principal = clientGroup;
                        }
                        else { throw new InvalidOperationException(); /* SHOULD NEVER OCCUR */ }
                    }
                    else { throw new InvalidLoadProfileException(); }
                    retVal.Add((SPDocKitRoleAssignment)new ClientRoleAssignment(spRoleAssingment, principal, roleDefinitions));
                }
            }
            catch (Exception ex) { LogManager.WriteException(ex); throw; }
            return retVal;
        }

        /// <summary>
        /// Adds a new role assignment to this Securable object
        /// </summary>
        /// <param name="securableObject">Securable object to add role assignment to</param>
        /// <param name="context">ClientContext object</param>
        /// <param name="principal">Principal to add to new role assigment</param>
        /// <param name="roles">Collection of roles associated with new role assignment</param>
        internal static void AddRoleAssignment(SecurableObject securableObject, ClientContext context, ClientPrincipal principal, List<SPDocKitRoleDefinition> roles)
        {
            //  First we need to create a RoleDefinitionBindingCollection of roles
            RoleDefinitionBindingCollection roleDefinitionCollection = new RoleDefinitionBindingCollection(context);
            // Each role must be a ClientRoleDefinition, otherwise the cast throws; its server
            // RoleDefinition is what the binding collection needs.
            foreach (SPDocKitRoleDefinition clientRole in roles)
            {
                roleDefinitionCollection.Add(((ClientRoleDefinition)clientRole).RoleDefinition);
            }
            //  Next we need to figure out the Principal of the role (the user or group).
            Principal roleAssignmentPrincipal = null;
            // Only users and groups map to a server Principal; any other principal type leaves
            // this null and is rejected below.
            if (principal is ClientUser clientUser)
            {
                roleAssignmentPrincipal = clientUser.User;
            }
            else if (principal is ClientGroup clientGroup)
            {
                roleAssignmentPrincipal = clientGroup.Group;
            }
            //  Create a new role Assignment for this principal
            if (roleAssignmentPrincipal != null)
            {
                securableObject.RoleAssignments.Add(roleAssignmentPrincipal, roleDefinitionCollection);
                // The new assignment is only queued until this call sends it to the server.
                context.ExecuteQueryCustomMivaVex(SPDOC_REQUEST_PRIORITY.LowPriority);
            }
            else { throw new Exception("Invalid parameter principal."); }
        }

        /// <summary>
        /// Removes a role definition from selected role assignment
        /// </summary>
        /// <param name="roleDefinition">Role definition to remove from role assignment</param>
        /// <param name="roleAssignment">Role assignment to remove the role from</param>
        /// <param name="principal">Either ClientGroup or ClientUser object as principal</param>
        internal static void RemoveRoleDefinitionFromRoleAssigment(SecurableObject securableObject, SPDocKitRoleDefinition roleDefinition, SPDocKitRoleAssignment roleAssignment, ClientPrincipal principal)
        {
            // Only ClientRoleDefinition carries the server RoleDefinition needed for the id match
            // below.
            ClientRoleDefinition clientRoleDefinition = roleDefinition is ClientRoleDefinition ? (ClientRoleDefinition)roleDefinition : null;
            if (clientRoleDefinition == null) { throw new ArgumentException("Role definition argument is malformed!"); }
            try
            {
                ClientRuntimeContext context = securableObject.Context;
                // GetByPrincipalId fails on the server when the principal has no assignment on
                // this object; the exception scope catches that on the server side so the batch
                // still completes.
                ExceptionHandlingScope scope = new ExceptionHandlingScope(context);
                RoleAssignment spRoleAssignment = null;
                using (scope.StartScope())
                {
                    using (scope.StartTry())
                    {
                        spRoleAssignment = securableObject.RoleAssignments.GetByPrincipalId(principal.ID);
                        context.Load(spRoleAssignment, assignment => assignment.RoleDefinitionBindings);
                    }
                    // The empty catch block lets the request succeed when no assignment exists;
                    // the outcome is read later from scope.HasException.
                    using (scope.StartCatch())
                    {
                    }
                }
                context.ExecuteQueryCustomMivaVex(SPDOC_REQUEST_PRIORITY.LowPriority);
                //  Remove if collection is loaded
                if (spRoleAssignment != null && spRoleAssignment.IsObjectPropertyInstantiated("RoleDefinitionBindings"))
                {
                    // Matching is by role definition id, so a role the principal does not hold is
                    // left as a no-op.
                    RoleDefinition existingRoleDefinition = spRoleAssignment.RoleDefinitionBindings.FirstOrDefault(x => x.Id == clientRoleDefinition.RoleDefinition.Id);
                    if (existingRoleDefinition != null)
                    {
                        // Then remove this item from the Role Definition Binding collection of the target
                        spRoleAssignment.RoleDefinitionBindings.Remove(existingRoleDefinition);
                        //Update the Role Assignment
                        spRoleAssignment.Update();
                        context.ExecuteQueryCustomMivaVex(SPDOC_REQUEST_PRIORITY.LowPriority);
                    }
                }

                // Of the server errors the scope catches, only access denial is surfaced; a
                // missing assignment is treated as nothing to remove.
                if(scope.HasException && scope.ServerErrorTypeName == "UnauthorizedAccessException")
                {
                    throw new UnauthorizedAccessException(scope.ErrorMessage);
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Access denial is rethrown unchanged so callers can tell it apart from the
                // ClientException wrapping of every other failure.
                throw;
            }
            catch (Exception ex)
            {
                throw new ClientException(ex);
            }
        }
        #endregion PRIVATE METHODS
    }
}
