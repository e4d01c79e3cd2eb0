/*
 * Applies permission changes to one SharePoint securable object through the client-model wrappers.
 * It can grant role assignments to users and groups, replace a principal's role bindings, add
 * members to a site group, remove a principal's assignments at the object's own scope, and remove
 * sharing links or users from them. Users are resolved with EnsureUser and groups with
 * FindSiteGroups, both on the site collection root web. The sharing-link methods read the shared
 * item id from the associated group's name and throw unless it equals the object's ID.
 * BasePermission is a separate value holder whose fields are set once in its constructor.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Business.Exceptions;
using MivaVex.SecurityManager.Business.Security;
using MivaVex.SecurityManager.SPO.Enums;
using MivaVex.SecurityManager.SPO.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.DTO.Sites;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.DTO.Permissions;
using MivaVex.SecurityManager.Base.Notifier.DTO.Permission;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using AutoMapper;


namespace MivaVex.SecurityManager.Business.Governance.PermissionManagement
{
    /// <summary>
    /// Holds no per-call state, so each method works only from its arguments and the object graph
    /// reachable from the securable object.
    /// </summary>
    public static class PermissionGovernance
    {
        private static IProgressNotifier _tabNotifier = null;

        #region Add

        #region Principal to RoleDefinitions

        // Add User or Group as new principal and assigns new RoleAssignment to it with selected Permissions.
        public static List<ClientPrincipal> AddPrincipalRoleAssignments(List<PrincipalInfo> principalInfos, ClientSecurableObject securableSpObject,
            IEnumerable<SharePointSiteRolesDto> selectedPermissions)
        {
            // Gets every resolved user plus each group that FindSiteGroups returns, in that order.
            List<ClientPrincipal> clientPrincipals = new List<ClientPrincipal>();

            // Any principal type other than Group is handled as a user.
            IEnumerable<PrincipalInfo> userPrincipals = principalInfos.Where(x => x.PrincipalType != Base.Enums.PrincipalTypeEnum.Group);
            List<PrincipalInfo> groupPrincipals = principalInfos.Where(x => x.PrincipalType == Base.Enums.PrincipalTypeEnum.Group).ToList();

            List<SPDocKitRoleDefinition> selectedPermissionsList = new List<SPDocKitRoleDefinition>();

            // Maps each selected permission to a role definition of the object's current web with
            // the same BasePermissionsId. A permission with no matching definition adds nothing,
            // and two selected permissions with the same id add the same definition twice.
            foreach (SharePointSiteRolesDto perm in selectedPermissions)
            {
                foreach (SPDocKitRoleDefinition role in securableSpObject.CurrentWeb.RoleDefinitions)
                {
                    if (role.BasePermissionsId == perm.BasePermissionId)
                    {
                        selectedPermissionsList.Add(role);

                        // Stops at the first match, so each selected permission contributes at
                        // most one definition.
                        break;
                    }
                }
            }

            foreach (PrincipalInfo userInfo in userPrincipals)
            {
                // Every user receives the same definition list, built once above.
                ClientUser user = securableSpObject.SiteCollection.RootWeb.EnsureUser(userInfo.Name);

                AddPrincipalRoleAssignments(securableSpObject, selectedPermissionsList, user);

                clientPrincipals.Add(user);
            }

            // Skips the group lookup entirely when no group principals were given.
            if (groupPrincipals.Any())
            {
                // Groups are looked up by Name in a single call. A name with no matching site
                // group yields nothing, so the result can be shorter than the input.
                foreach (ClientGroup group in securableSpObject.SiteCollection.RootWeb.FindSiteGroups(groupPrincipals.Select(x=>x.Name)))
                {
                    AddPrincipalRoleAssignments(securableSpObject, selectedPermissionsList, group);

                    clientPrincipals.Add(group);
                }
            }

            return clientPrincipals;
        }

        /// <summary>
        /// Replaces the role definition bindings of each role assignment on the object whose member
        /// ID equals the resolved principal's ID, and returns that principal.
        /// </summary>
        public static ClientPrincipal EditPrincipalRoleAssignments(PrincipalInfo principalInfo, ClientSecurableObject securableSpObject,
            IEnumerable<SharePointSiteRolesDto> newRoleDefinitions)
        {
            ClientPrincipal principal;

            if (principalInfo.PrincipalType == Base.Enums.PrincipalTypeEnum.Group)
            {
                // Groups are looked up by DisplayName here, while the add path uses Name. If no
                // group matches, FirstOrDefault gives null and the method returns null.
                principal = securableSpObject.SiteCollection.RootWeb.FindSiteGroups(new List<string>() { principalInfo.DisplayName }).FirstOrDefault();
            }
            else
            {
                principal = securableSpObject.SiteCollection.RootWeb.EnsureUser(principalInfo.Name);
            }

            // Definitions come from the root web and must match a requested role on both base
            // permission id and title. Titles are trimmed and lower-cased, so " Contribute "
            // matches "contribute".
            List<SPDocKitRoleDefinition> selectedPermissionsList = securableSpObject.SiteCollection.RootWeb.RoleDefinitions.Where(x => newRoleDefinitions
                .Any(y => y.BasePermissionId == x.BasePermissionsId && y.Title.Trim().ToLower() == x.Name.Trim().ToLower())).ToList();
            
            foreach (SPDocKitRoleAssignment roleAssignment in securableSpObject.RoleAssignments)
            {
                if (principal?.ID == roleAssignment.Member.ID)
                {
                    // Each matching assignment gets the same definition list and is updated right
                    // after its bindings are replaced.
                    roleAssignment.ImportRoleDefinitionBindings(selectedPermissionsList);

                    roleAssignment.Update();
                }
            }

            return principal;
        }

        //Shortcut for set assignments on list or library
        public static void AddPrincipalRoleAssignments(ClientSecurableObject securableSpObject, List<SPDocKitRoleDefinition> selectedPermissions,
            ClientPrincipal principal)
        {
            // Delegates entirely to AddRoleAssignment on the securable object.
            securableSpObject.AddRoleAssignment(principal, selectedPermissions);
        }
        #endregion

        #region users to group
        /// <summary>
        /// Finds the site group whose login name equals groupLoginName (case-insensitive), resolves
        /// each member login with EnsureUser and adds the resolved users in one AddMembers call. If
        /// no group matches, an empty list is returned and nothing is added.
        /// </summary>
        public static List<ClientPrincipal> AddUsersToSpGroup(string groupLoginName, IEnumerable<string> groupMembers, 
            ClientSecurableObject securableSpObject)
        {
            List<ClientPrincipal> userPrincipals = new List<ClientPrincipal>();

            List<string> userPrincipalsToAdd = groupMembers.ToList();

            foreach (ClientGroup clientGroup in securableSpObject.SiteCollection.RootWeb.SiteGroups)
            {
                if (string.Compare(clientGroup.LoginName, groupLoginName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    userPrincipals.Add(clientGroup);

                    List<ClientUser> principalsToAdd = new List<ClientUser>();

                    foreach (var principalToAdd in userPrincipalsToAdd)
                    {
                        // EnsureUser runs once per requested login for each matching group.
                        var user = securableSpObject.SiteCollection.RootWeb.EnsureUser(principalToAdd);

                        // Logins that resolve to null are left out of the members to add.
                        if (user != null)
                        {
                            principalsToAdd.Add(user);
                        }
                    }

                    // Runs only when some logins did not resolve. It collects each requested login
                    // that no resolved user's LoginName equals, compared case-insensitively.
                    if (principalsToAdd.Count() != userPrincipalsToAdd.Count)
                    {
                        List<string> usersNotAdded = new List<string>();

                        foreach (var principalToAdd in userPrincipalsToAdd)
                        {
                            bool userFoundInList = false;

                            foreach (var spUser in principalsToAdd)
                            {
                                if (string.Compare(spUser.LoginName, principalToAdd, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    userFoundInList = true;

                                    break;
                                }
                            }

                            if (!userFoundInList)
                            {
                                usersNotAdded.Add(principalToAdd);
                            }
                        }
                    }

                    // AddMembers is called only when at least one user resolved.
                    if (principalsToAdd.Any())
                    {
                        clientGroup.AddMembers(principalsToAdd);
                    }
                }
            }

            // Only the matched groups are returned, not the users added to them.
            return userPrincipals;
        }

        #endregion

        #endregion

        #region Remove

        /// <summary>
        /// Resolves the principal the same way as the edit path, groups by DisplayName and users by
        /// Name. It then removes that principal's role assignments at this object's scope only.
        /// </summary>
        public static void RemovePermissions(PrincipalInfo principalInfo, ClientSecurableObject securableSpObject)
        {
            ClientPrincipal principal;

            if (principalInfo.PrincipalType == Base.Enums.PrincipalTypeEnum.Group)
            {
                principal = securableSpObject.SiteCollection.RootWeb.FindSiteGroups(new List<string>() { principalInfo.DisplayName }).FirstOrDefault();
            }
            else
            {
                principal = securableSpObject.SiteCollection.RootWeb.EnsureUser(principalInfo.Name);
            }

            securableSpObject.RemoveRoleAssignmentsFromCurrentScopeOnly(principal);
        }

        public static void RemoveSharingLinks(ClientSecurableObject securableSpObject, SharingLinkKindEnum sharingLinkKind, UserDto associatedSPGroup)
        {
            // The group name encodes the shared item id. Guid.Parse throws FormatException if that
            // part is not a GUID.
            string sharedItemId = ClientGroup.GetSharedItemIdFromGroupName(associatedSPGroup.Name);

            if (securableSpObject.ID != Guid.Parse(sharedItemId))
            {
                throw new Exception("Incorrect associated SharePoint object for this link.");
            }
            // Anonymous and organization links are removed by the object's URL. The flag is false
            // for view links and true for edit links.
            if (sharingLinkKind == SharingLinkKindEnum.AnonymousViewALL)
            {
                securableSpObject.CurrentWeb.RemoveAnonymousLink(securableSpObject.AbsoluteUrl, false);
            }
            else if (sharingLinkKind == SharingLinkKindEnum.AnonymousEditALL)
            {
                securableSpObject.CurrentWeb.RemoveAnonymousLink(securableSpObject.AbsoluteUrl, true);
            }
            else if (sharingLinkKind == SharingLinkKindEnum.OrganizationViewALL)
            {
                securableSpObject.CurrentWeb.RemoveOrganizationLink(securableSpObject.AbsoluteUrl, false);
            }
            else if (sharingLinkKind == SharingLinkKindEnum.OrganizationEditALL)
            {
                securableSpObject.CurrentWeb.RemoveOrganizationLink(securableSpObject.AbsoluteUrl, true);
            }
            else if (sharingLinkKind == SharingLinkKindEnum.SpecificPeopleViewALL || sharingLinkKind == SharingLinkKindEnum.SpecificPeopleEditALL ||
                     sharingLinkKind == SharingLinkKindEnum.SpecificPeopleReviewALL)
            {
                // Specific-people links need the share id taken from the group name. The cast to
                // ClientListItem throws InvalidCastException for any other object type.
                string shareId = ClientGroup.GetShareIdFromGroupName(associatedSPGroup.Name);

                // Any other link kind falls through all branches and removes nothing.
                securableSpObject.CurrentWeb.RemoveSpecificPeopleSharingLink(shareId, (ClientListItem)securableSpObject);
            }
        }
        #endregion

        #region RemoveUsers
        public static void RemoveUsersFromSpecificSharingLink(ClientSecurableObject securableSpObject, UserDto associatedSPGroup,
            List<PrincipalInfo> principals, int specificLinkSetting)
        {
            // The group is checked first because its name is parsed for both the item id and the
            // share id.
            if (associatedSPGroup == null)
            {
                throw new Exception("Unknown associated SharePoint group for this link.");
            }

            string sharingSecurableObject = ClientGroup.GetSharedItemIdFromGroupName(associatedSPGroup.Name);

            if (securableSpObject.ID != Guid.Parse(sharingSecurableObject))
            {
                throw new Exception("Incorrect associated SharePoint object for this link.");
            }

            string shareId = ClientGroup.GetShareIdFromGroupName(associatedSPGroup.Name);

            // specificLinkSetting is passed through unchanged to the web-level removal.
            securableSpObject.CurrentWeb.RemoveUsersFromSpecificSharingLink(shareId, (ClientListItem)securableSpObject, principals, specificLinkSetting);
        }

        /// <summary>
        /// Only the owner-deletion exception is translated, into CannotRemoveSiteCollectionOwner;
        /// every other exception propagates as thrown.
        /// </summary>
        public static void RemoveUserFromSiteCollection(ClientSite siteCollection, string userLogin)
        {
            try
            {
                ClientUser user = siteCollection.RootWeb.EnsureUser(userLogin);

                // The pending client request is executed before the null check. A login that
                // resolves to null returns without removing anything.
                siteCollection.ClientContext.ExecuteQueryCustomMivaVex();

                if (user == null)
                {
                    return;
                }

                siteCollection.RemoveUser(user);
            }
            catch (ClientSite.CannotDeleteOwnerException)
            {
                throw new CannotRemoveSiteCollectionOwner();
            }
        }

        #endregion
    }

    /// <summary>
    /// Its values are set in the constructor and cannot be changed from outside, because the
    /// setters are private.
    /// </summary>
    public class BasePermission
    {
        public BasePermission(string name, string group, string description, PermissionTypesEnum type, int order)
        {
            Name = name;
            Group = group;
            Description = description;
            Type = type;
            Order = order;

        }
        public string Name { get; private set; }
        public string Group { get; private set; }
        public string Description { get; private set; }
        public PermissionTypesEnum Type { get; private set; }
        public int Order { get; private set; }
    }
}
