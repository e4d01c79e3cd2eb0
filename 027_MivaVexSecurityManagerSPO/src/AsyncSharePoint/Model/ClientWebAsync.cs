/*
 * Wraps one SharePoint web that belongs to a ClientSiteAsync and shares that site's ClientContext,
 * exposing its loaded properties, users, groups, role definitions and role assignments as the
 * program's own model types. Members that enumerate loaded collections call checkInitialization
 * first and throw until IsInitialized is set. Under the LoadProcess profile a web other than the
 * root takes SiteUsers and SiteGroups from its site collection's root web. SiteAdministrators and
 * ExternalUsers filter SiteUsers, so they follow the same path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.SPO.Enums;
using MivaVex.SecurityManager.SPO.Model;

namespace MivaVex.SecurityManager.SPO.AsyncSharePoint.Model
{
    public partial class ClientWebAsync : IDisposable
    {
        #region private fields

        private readonly Web _web;

        private ClientContext _clientContext;

        #endregion

        #region .ctor

        public ClientWebAsync(ClientSiteAsync site, Web web, Guid? parentWebId, ClientContext context)
        {
            _web = web;
            _clientContext = context;
            ParentWebId = parentWebId;
            SiteCollection = site;
        }

        #endregion

        #region properties

        public DateTime Created => _web.Created;

        public DateTime LastItemModifiedDate => _web.LastItemModifiedDate;

        /// <summary>
        /// Starts from the site collection's identity, a fresh object on each call, and narrows it
        /// to this web by type and web id.
        /// </summary>
        public ClientObjectIdentity ObjectIdentity
        {
            get
            {
                var identity = SiteCollection.ObjectIdentity;
                identity.ObjectType = SharePointObjectTypeEnum.WEB;
                identity.SubsiteSpId = ID.ToString();

                return identity;
            }
        }

        public bool IsInitialized { get; private set; }

        public ClientSiteAsync SiteCollection { get; }

        public ClientWebAsync ClientWeb => this;

        public Guid? ParentWebId { get; }

        public Guid ID => _web.Id;

        public string AbsoluteUrl => _web.Url;

        /// <summary>
        /// When the web's title is empty, a label is chosen from the site collection URL, so a
        /// personal-site host yields "Personal"; otherwise the stored title is returned unchanged.
        /// </summary>
        public string Title
        {
            get
            {
                if (string.IsNullOrEmpty(_web.Title) && SiteCollection.Url.Contains("-my.sharepoint"))
                {
                    return "Personal";
                }
                else if (string.IsNullOrEmpty(_web.Title) && SiteCollection.Url.EndsWith("/search", StringComparison.InvariantCultureIgnoreCase))
                {
                    return "Search";
                }

                return _web.Title;
            }
        }

        /// <summary>
        /// Compares ids with the site collection's root web, so it relies on that root web having
        /// been loaded.
        /// </summary>
        public bool IsRootWeb => SiteCollection.RootWeb.ID.Equals(_web.Id);

        public IEnumerable<ClientUser> SiteAdministrators
        {
            get
            {
                var result = new List<ClientUser>();
                var siteUsers = SiteUsers;

                foreach (var user in siteUsers)
                {
                    if (user.IsSiteAdmin)
                    {
                        result.Add(user);
                    }
                }

                return result;
            }
        }

        public IEnumerable<ClientUser> SiteUsers
        {
            get
            {
                // The delegated call runs this same getter on the root web, where IsRootWeb is
                // true, so it goes at most one step deep.
                if (SharePointClientProfileScope.LoadProfile == ClientLoadProfileEnum.LoadProcess && !IsRootWeb)
                {
                    return SiteCollection.RootWeb.SiteUsers;
                }

                checkInitialization();
                var users = new List<ClientUser>();
                foreach (var spUser in _web.SiteUsers)
                {
                    users.Add(new ClientUser(spUser, _clientContext));
                }

                return users;
            }
        }

        public IEnumerable<ClientGroupLightWeight> SiteGroups
        {
            get
            {
                if (SharePointClientProfileScope.LoadProfile == ClientLoadProfileEnum.LoadProcess && !IsRootWeb)
                {
                    return SiteCollection.RootWeb.SiteGroups;
                }

                checkInitialization();
                // Blocks on the async query, which runs on the thread pool so that a calling
                // thread's synchronization context is not captured.
                return Task.Run(() => GetSiteGroupsAsync()).Result;
            }
        }

        /// <summary>
        /// Loads the groups in one round trip and wraps each one. Without expressions, only Id,
        /// Title, Description and LoginName are requested per group. Given expressions replace that
        /// projection and are loaded on the web, so they must load SiteGroups for the loop below to
        /// enumerate it.
        /// </summary>
        public async Task<IEnumerable<ClientGroupLightWeight>> GetSiteGroupsAsync(List<Expression<Func<Web, object>>> includeExpressions = null)
        {
            var result = new List<ClientGroupLightWeight>();
            var siteGroups = _web.SiteGroups;
            if (includeExpressions != null)
            {
                _clientContext.Load(_web, includeExpressions.ToArray());
            }
            else
            {
                _clientContext.Load(siteGroups, groups => groups.Include(x => x.Id, x => x.Title, x => x.Description, x => x.LoginName));
            }

            await _clientContext.ExecuteQueryCustomMivaVexAsync();

            foreach (var siteGroup in siteGroups)
            {
                result.Add(new ClientGroupLightWeight(siteGroup, _clientContext));
            }

            return result;
        }

        /// <summary>
        /// ToList runs the filter once, over the users returned at that moment.
        /// </summary>
        public IEnumerable<ClientUser> ExternalUsers => SiteUsers.Where(u => u.IsExternalUser).ToList();

        public IEnumerable<SPDocKitRoleDefinition> RoleDefinitions
        {
            get
            {
                checkInitialization();
                var result = new List<SPDocKitRoleDefinition>();
                foreach (var roleDefinition in _web.RoleDefinitions)
                {
                    result.Add(new ClientRoleDefinition(roleDefinition));
                }

                return result;
            }
        }

        public bool HasUniqueRoleAssignments => _web.HasUniqueRoleAssignments;

        public IEnumerable<SPDocKitRoleAssignment> RoleAssignments
        {
            get
            {
                checkInitialization();
                var result = new List<SPDocKitRoleAssignment>();
                foreach (var roleAssignment in _web.RoleAssignments)
                {
                    var roleDefinitions = new List<SPDocKitRoleDefinition>();
                    foreach (var roleDefinition in roleAssignment.RoleDefinitionBindings)
                    {
                        roleDefinitions.Add(new ClientRoleDefinition(roleDefinition));
                    }

                    ClientPrincipal principal = null;
                    // Member is resolved only when it was loaded: a User becomes ClientUser and a
                    // Group becomes ClientGroup. Otherwise the principal stays null, and the
                    // assignment is still added with its definitions.
                    if (roleAssignment.IsObjectPropertyInstantiated("Member") && roleAssignment.Member is User)
                    {
                        principal = new ClientUser(roleAssignment.Member as User, _clientContext);
                    }
                    else if (roleAssignment.IsObjectPropertyInstantiated("Member") && roleAssignment.Member is Group)
                    {
                        principal = new ClientGroup(roleAssignment.Member as Group, _clientContext);
                    }

                    result.Add(new ClientRoleAssignment(roleAssignment, principal, roleDefinitions));
                }

                return result;
            }
        }

        #endregion

        private void checkInitialization()
        {
            if (!IsInitialized)
            {
                throw new ArgumentNullException("Object must be initialized first");
            }
        }

        /// <summary>
        /// The context is not disposed here, because ClientSiteAsync creates it, owns it and
        /// disposes it.
        /// </summary>
        public void Dispose()
        {
            _clientContext = null;
        }
    }
}
