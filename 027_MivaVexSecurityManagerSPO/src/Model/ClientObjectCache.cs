/*
 * Keeps per-web lookups of site users, site groups and role definitions keyed by their integer
 * IDs, so role assignments can be turned into objects without one query each. Each dictionary is
 * filled from the ClientWeb on the first lookup that needs it. A miss forces one refresh, which
 * invalidates the web's cached collection and rebuilds the dictionary; an ID that is still absent
 * throws ArgumentException. Role definitions can be topped up from a fallback web, which must be
 * set before the dictionary is built or refreshed to take effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.SPO.Utils;

namespace MivaVex.SecurityManager.SPO.Model
{
    public class ClientObjectCache : IClientObjectCache
    {
        private readonly ClientWeb _web;
        /// <summary>
        /// Optional second web whose role definitions fill gaps left by _web; null means there is
        /// none.
        /// </summary>
        private ClientWeb _fallBackWeb;
        private Dictionary<int, ClientUser> users = new Dictionary<int, ClientUser>();
        private Dictionary<int, ClientGroup> groups = new Dictionary<int, ClientGroup>();
        private Dictionary<int, Microsoft.SharePoint.Client.RoleDefinition> roleDefinitions = new Dictionary<int, Microsoft.SharePoint.Client.RoleDefinition>();

        public ClientObjectCache(ClientWeb web)
        {
            _web = web;

        }

        /// <summary>
        /// Set WEB.site from which Fallback RoleDefinitions should be taken - in case web specific list definition doesn't contain webspecific role def.
        /// </summary>
        /// <param name="web">Site that is come from rootweb of site it check permissions for.</param>
        public void SetRoleDefinitionsFallbackWeb(ClientWeb web)
        {
            // Takes effect only the next time role definitions are loaded, because the merge
            // happens inside the rebuild.
            _fallBackWeb = web;
            
        }

        private void ensureUsers(bool forceRefresh)
        {
            // A forced refresh drops both the web's cached users and this dictionary, so the next
            // fill reads fresh data.
            if (forceRefresh)
            {
                _web.InvalidateCachedSiteUsers();
                users.Clear();
            }
            // The fill keys on ID, so a repeated ID keeps the last entry. If the web has no users,
            // the dictionary stays empty and every call enumerates again.
            if (users.Count == 0)
            {
               
                foreach (var spUser in _web.SiteUsers)
                {
                    users[spUser.ID] = spUser;
                }
                
            }
        }

        private void ensureGroups(bool forceRefresh)
        {
            if (forceRefresh)
            {
                _web.InvalidateCachedSiteGroups();
                groups.Clear();
            }
            if (groups.Count == 0)
            {
               
                foreach (var spGroup in _web.SiteGroups)
                {
                    groups[spGroup.ID] = spGroup;
                }
               
            }
        }

        private void ensureRoleDefinitions(bool forceRefresh)
        {
            if (forceRefresh)
            {
                _web.InvalidateRoleDefinitions();
                roleDefinitions.Clear();
            }
            if (roleDefinitions.Count == 0)
            {
                
                foreach (var spRoleDef in _web.RoleDefinitions)
                {
                    // Each entry must be a ClientRoleDefinition; otherwise the cast throws
                    // InvalidCastException.
                    roleDefinitions[spRoleDef.ID] = ((ClientRoleDefinition)spRoleDef).RoleDefinition;
                }

                //Sometimes we need much broader access to role definitions: e.g. root web 1st call has definition not found, because it load web scope role definitions
                //At the same time we can find role definition in higher scopes of site collection - in current case in root web
                //Or e.g. in root web we should find role definitions in admin role def(which is in subwebs) - which is common case for removing groups in site users
                if (_fallBackWeb != null && _fallBackWeb!=_web)
                {
                    foreach (SPDocKitRoleDefinition spRoleDef in _fallBackWeb.RoleDefinitions)
                    {
                        if (!roleDefinitions.ContainsKey(spRoleDef.ID))
                        {
                            roleDefinitions[spRoleDef.ID] = ((ClientRoleDefinition)spRoleDef).RoleDefinition;
                        }
                    }
                }
            }
        }

        public Microsoft.SharePoint.Client.RoleDefinition GetRoleDefinitionFromCache(int id)
        {
           
                // A miss on the cached set triggers exactly one refresh before the lookup gives
                // up.
                ensureRoleDefinitions(false);
                if (!roleDefinitions.ContainsKey(id))
                {
                    ensureRoleDefinitions(true);
                    if (!roleDefinitions.ContainsKey(id))
                    {
                        throw new ArgumentException(string.Format("role definition with id {0} not found", id));
                    }
                }

                return roleDefinitions[id];
        }


        public ClientUser GetUserFromCacheById(int id)
        {
                ensureUsers(false);
                if (!users.ContainsKey(id))
                {
                    ensureUsers(true);
                    if (!users.ContainsKey(id))
                    {
                        throw new ArgumentException(string.Format("user with id {0} not found", id));
                    }
                }

                return users[id];
        }

        public ClientGroup GetGroupFromCacheById(int id)
        {
                ensureGroups(false);
                if (!groups.ContainsKey(id))
                {
                    ensureGroups(true);
                    if (!groups.ContainsKey(id))
                    {
                        throw new ArgumentException(string.Format("group with id {0} not found", id));
                    }
                }

                return groups[id];
        }

        public ClientPrincipal GetPrincipalFromCacheById(int id)
        {
                // The search order is cached users, cached groups, refreshed users, then refreshed
                // groups. An ID found among users is returned as a user even if a group shares it.
                // For a group ID not yet cached, the first user check misses and loading the
                // groups finds it without any refresh.
                ensureUsers(false);
                if (!users.ContainsKey(id))
                {
                    ensureGroups(false);
                    if (!groups.ContainsKey(id))
                    {
                        ensureUsers(true);
                        if (!users.ContainsKey(id))
                        {
                            ensureGroups(true);
                            if (!groups.ContainsKey(id))
                            {
                                throw new ArgumentException(string.Format("principal with id {0} not found", id));
                            }
                            return groups[id];
                    
                        }
                        return users[id];
                    }
                    return groups[id];
            
                }
                return users[id];
        }
    }
}
