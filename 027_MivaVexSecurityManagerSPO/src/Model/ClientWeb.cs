/*
 * Wraps one SharePoint Online web behind the client object model and exposes its lists, subsites,
 * users, groups, role definitions, role assignments, access requests and sharing links. Most
 * members queue loads or changes on the shared ClientContext and then run the query call, reading
 * server values only after it returns. Lists, subsites and site users are loaded lazily into
 * fields and reused; users and role definitions reload when an invalidate method sets a flag, and
 * Dispose empties the list cache. A subsite always gets its associated groups from the root web,
 * and in the LoadProcess profile it also gets site users and cache invalidation from there.
 * Sharing-link removal does not use the object model and posts JSON directly to REST endpoints.
 */
#nullable disable
namespace MivaVex.SecurityManager.SPO.Model
{
    using Authentication;
    using Base;
    using Base.Model;
    using Base.RepositoryDataTypes.Principal;
    using PrincipalInfo = Base.RepositoryDataTypes.Principal.PrincipalInfo;
    using SPO.Exceptions;
    using Base.Utilities;
    using Microsoft.SharePoint.Client;
    using Microsoft.SharePoint.Client.Utilities;
    using Newtonsoft.Json;
    using SPO;
    using SPO.Enums;
    using global::MivaVex.SecurityManager.Base.Exceptions;
    using global::MivaVex.SecurityManager.SPO;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;

    public partial class ClientWeb : ClientSecurableObject
    {
        /// <summary>
        /// The underlying client object; Title, Url, Id and the other values are read from it
        /// directly, so they hold only what the include expression used to load it fetched.
        /// </summary>
        private readonly Web _web;
        /// <summary>
        /// Context for every load and query on this web; Dispose sets it to null and the
        /// ClientContext property can replace it.
        /// </summary>
        private ClientContext _context;
        private ClientSite _site;
        private bool _forceLoadSiteGroups;
        private bool _forceLoadRoleDefinitions;
        private List<ClientList> _listsWithUniquePermissions;
        /// <summary>
        /// Cache for Lists; null means not loaded yet. Once created it is kept, even when loading
        /// failed and left it empty.
        /// </summary>
        private List<ClientList> _lists;
        /// <summary>
        /// Set by InvalidateCachedSiteUsers and cleared by SiteUsers just before it reloads.
        /// </summary>
        private bool _forceLoadSiteUsers;
        /// <summary>
        /// Site users filled by SiteUsersLoader on the first read or after a forced reload.
        /// </summary>
        private List<ClientUser> _siteUsers;
        /// <summary>
        /// Cache for SubSites; no flag in this class forces it to reload.
        /// </summary>
        private List<ClientWeb> _subSites;

        /// <summary>
        /// SubSites passes this web's ID as parentWebId for each child it creates.
        /// </summary>
        public ClientWeb(ClientSite site, Web web, Guid? parentWebId, ClientContext context)
        {
            _site = site;
            _web = web;
            ParentWebId = parentWebId;
            _context = context;
        }

        public override ClientObjectIdentity ObjectIdentity
        {
            get
            {
                // Starts from the site collection's identity and narrows it to this web by setting
                // the object type and the subsite id from this web's Id.
                var ID = SiteCollection.ObjectIdentity;
                ID.ObjectType = Base.Enums.SPO.SharePointObjectTypeEnum.Web;
                ID.SubsiteSpId = this.ID.ToString();
                return ID;
            }
        }

        public override ClientWeb CurrentWeb => this;

        public override ClientSite SiteCollection => _site;

        public override string AbsoluteUrl => _web.Url;

        public override string Title
        {
            get
            {
                // An empty title is replaced by a fixed label only when the site collection URL
                // matches: a URL containing "-my.sharepoint" gives Personal, one ending in /search
                // (any case) gives Search. Otherwise the raw title is returned, even when empty.
                if (string.IsNullOrEmpty(_web.Title) && SiteCollection.Url.Contains("-my.sharepoint"))
                    return "Personal";
                if (string.IsNullOrEmpty(_web.Title) && SiteCollection.Url.EndsWith("/search", StringComparison.InvariantCultureIgnoreCase))
                    return "Search";

                return _web.Title;
            }
        }

        public void ChangeTitle(string newTitle)
        {
            // Update only queues the change; the web is reloaded in the same round trip so later
            // reads of Title see the new value.
            _web.Title = newTitle;
            _web.Update();

            _context.Load(_web);
            _context.ExecuteQueryCustomMivaVex();
        }

        public IEnumerable<ClientUser> SiteAdministrators
        {
            get
            {
                // Filters SiteUsers, so it follows the same root-web forwarding and caching; a new
                // list is built on each read.
                List<ClientUser> clientUsers = new List<ClientUser>();

                foreach (var user in SiteUsers)
                {
                    if (user.IsSiteAdmin)
                    {
                        clientUsers.Add(user);
                    }
                }

                return clientUsers;
            }
        }

        [Obsolete("This does not work if the login names are without claims.")]
        public IEnumerable<ClientUser> FindSiteUsers(IEnumerable<string> loginNames)
        {
            // Each login gets its own ExceptionHandlingScope, so a login the server cannot find
            // marks only that scope as failed instead of failing the whole batch.
            var userScopes = new Dictionary<User, ExceptionHandlingScope>();
            foreach (var loginName in loginNames)
            {
                // The lookup is given the converted claim form of the login, not the raw name.
                var correctLogin = PrincipalNameResolver.ConvertToClaim(this, loginName);

                var scope = new ExceptionHandlingScope(_context);

                using (scope.StartScope())
                {
                    using (scope.StartTry())
                    {
                        var user = _web.SiteUsers.GetByLoginName(correctLogin);
                        _context.Load(user, ClientUser.GetIncludeExpression());
                        userScopes.Add(user, scope);
                    }

                    using (scope.StartCatch())
                    {
                        // do nothing
                    }
                }
            }

            // One round trip runs all the queued lookups; only users whose scope recorded no
            // exception are wrapped, so unknown logins are dropped and the result can be shorter
            // than the input.
            _context.ExecuteQueryCustomMivaVex();

            var realUsers = userScopes.Keys.Where(x => !userScopes[x].HasException);

            var ret = new List<ClientUser>();

            foreach (var realUser in realUsers)
            {
                ret.Add(new ClientUser(realUser, _context));
            }

            return ret;
        }

        public ClientUser EnsureUser(string loginName)
        {
            try
            {
                // EnsureUser adds the login to the site if needed and returns it; on a
                // ServerException the call is repeated once with the membership claim prefix
                // prepended, and a failure there propagates to the caller.
                var user = _web.EnsureUser(loginName);
                _context.Load(user, ClientUser.GetIncludeExpression());
                _context.ExecuteQueryCustomMivaVex();

                return new ClientUser(user, _context);
            }
            catch (ServerException)
            {
                var user = _web.EnsureUser(@"i:0#.f|membership|" + loginName);
                _context.Load(user, ClientUser.GetIncludeExpression());
                _context.ExecuteQueryCustomMivaVex();

                return new ClientUser(user, _context);
            }
        }

        public void InvalidateCachedSiteGroups()
        {
            // In the LoadProcess profile the site group cache lives on the root web, so a subsite
            // forwards the call there; in any other profile, or on the root web itself, this web's
            // own flag is set.
            if (SharePointClientProfileScope.LoadProfile == Enums.ClientLoadProfileEnum.LoadProcess)
                if (!IsRootWeb)
                {
                    SiteCollection.RootWeb.InvalidateCachedSiteGroups();
                    return;
                }
            _forceLoadSiteGroups = true;
        }

        public ClientGroup SiteOwnersGroup
        {
            get
            {
                // Associated groups always come from the root web; a subsite just forwards the
                // call.
                if (!IsRootWeb)
                    return SiteCollection.RootWeb.SiteOwnersGroup;

                // The group is loaded only once; later reads reuse the property already
                // instantiated on the web.
                if (!_web.IsObjectPropertyInstantiated("AssociatedOwnerGroup"))
                {
                    _context.Load(_web.AssociatedOwnerGroup, ClientGroup.IncludeExpression);
                    _context.ExecuteQueryCustomMivaVex();
                }

                // A web with no associated owner group gives null here instead of a wrapper.
                if (!groupExists(_web.AssociatedOwnerGroup))
                    return null;

                return new ClientGroup(_web.AssociatedOwnerGroup, _context);
            }
        }

        public ClientGroup SiteMembersGroup
        {
            get
            {
                // Same root-web forwarding and load-once pattern as SiteOwnersGroup.
                if (!IsRootWeb)
                    return SiteCollection.RootWeb.SiteMembersGroup;

                if (!_web.IsObjectPropertyInstantiated("AssociatedMemberGroup"))
                {
                    _context.Load(_web.AssociatedMemberGroup, ClientGroup.IncludeExpression);
                    _context.ExecuteQueryCustomMivaVex();
                }

                // A missing member group yields null;
                // RemoveAllRoleAssignmentsExceptForDefaultSPGroups filters such nulls out.
                if (!groupExists(_web.AssociatedMemberGroup))
                    return null;

                return new ClientGroup(_web.AssociatedMemberGroup, _context);
            }
        }

        public ClientGroup SiteVisitorsGroup
        {
            get
            {
                if (!IsRootWeb)
                    return SiteCollection.RootWeb.SiteVisitorsGroup;

                if (!_web.IsObjectPropertyInstantiated("AssociatedVisitorGroup"))
                {
                    _context.Load(_web.AssociatedVisitorGroup, ClientGroup.IncludeExpression);
                    _context.ExecuteQueryCustomMivaVex();
                }

                // A missing visitor group yields null, as with the other two associated groups.
                if (!groupExists(_web.AssociatedVisitorGroup))
                    return null;

                return new ClientGroup(_web.AssociatedVisitorGroup, _context);
            }
        }

        /// <summary>
        /// Probes a group by reading its Id; any exception, such as the property never having been
        /// loaded, is taken to mean the group does not exist.
        /// </summary>
        private static bool groupExists(Group group)
        {
            try
            {
                var id = group.Id;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void InvalidateRoleDefinitions()
        {
            // Same forwarding rule as InvalidateCachedSiteGroups: in LoadProcess a subsite passes
            // the request to the root web.
            if (SharePointClientProfileScope.LoadProfile == Enums.ClientLoadProfileEnum.LoadProcess)
                if (!IsRootWeb)
                {
                    SiteCollection.RootWeb.InvalidateRoleDefinitions();
                    return;
                }
            _forceLoadRoleDefinitions = true;
        }

        public IEnumerable<SPDocKitRoleDefinition> RoleDefinitions
        {
            get
            {
                // Reloads when the collection was never loaded or InvalidateRoleDefinitions set
                // the flag; the flag is cleared before the load runs.
                if (!_web.IsObjectPropertyInstantiated("RoleDefinitions") || _forceLoadRoleDefinitions)
                {
                    _forceLoadRoleDefinitions = false;
                    _context.Load(Web.RoleDefinitions);
                    _context.ExecuteQueryCustomMivaVex();
                }
                // New ClientRoleDefinition wrappers are built on every read, even when nothing was
                // reloaded.
                var roleDefs = new List<SPDocKitRoleDefinition>();
                foreach (var role in _web.RoleDefinitions)
                {
                    roleDefs.Add(new ClientRoleDefinition(role));
                }
                return roleDefs;

            }
        }

        public IEnumerable<ClientList> Lists
        {
            get
            {
                // Returns the cached collection when present, including an empty one left by an
                // earlier failed load.
                if (_lists != null)
                    return _lists;

                _lists = new List<ClientList>();
                try
                {
                    IEnumerable<List> spLists;
                    // Outside the Structure profile, lists are fetched with two queries in one
                    // round trip: those with unique permissions get the include expression built
                    // with true, the rest the plain one.
                    if (SharePointClientProfileScope.LoadProfile != Enums.ClientLoadProfileEnum.Structure)
                    {
                        var includeLwup = ClientList.GetIncludeExpression(true);
                        var includeList = ClientList.GetIncludeExpression();
                        IQueryable<List> listQueryLwup;
                        IQueryable<List> listQueryList;
                        if (SiteCollection.SiteType == Base.Enums.SiteTypeEnum.LibraryApp)
                        {
                            // && binds tighter than ||, so the list titled "Access Requests" is
                            // included whatever its visibility, permissions or template; every
                            // other list must be visible, have unique permissions and, on
                            // LibraryApp sites, have base template 700.
                            listQueryLwup = _web.Lists.Where(x => x.HasUniqueRoleAssignments && x.Hidden == false && x.BaseTemplate == 700 || x.Title == "Access Requests").Include(includeLwup);
                            // The complementary query on LibraryApp sites: visible lists with base
                            // template 700 that inherit permissions.
                            listQueryList = _web.Lists.Where(x => !x.HasUniqueRoleAssignments && x.Hidden == false && x.BaseTemplate == 700).Include(includeList);
                        }
                        else
                        {
                            // Same precedence as above: "Access Requests" is always loaded with
                            // the richer include expression, alongside the visible
                            // uniquely-secured lists.
                            listQueryLwup = _web.Lists.Where(x => x.HasUniqueRoleAssignments && x.Hidden == false || x.Title == "Access Requests").Include(includeLwup);
                            listQueryList = _web.Lists.Where(x => !x.HasUniqueRoleAssignments && x.Hidden == false).Include(includeList);
                        }
                        var ListsWithUniquePermissionsQuery = _context.LoadQuery(listQueryLwup);
                        var listsWithoutUniquePermissionsQuery = _context.LoadQuery(listQueryList);


                        _context.ExecuteQueryCustomMivaVex();

                        // Union yields the unique-permission lists first, then the others.
                        spLists = ListsWithUniquePermissionsQuery.Union(listsWithoutUniquePermissionsQuery);
                    }
                    else
                    {
                        // The Structure profile loads only visible lists, with the plain include
                        // expression, in a single query that does not split by permissions.
                        var includeList = ClientList.GetIncludeExpression();
                        IQueryable<List> listQueryList;
                        if (SiteCollection.SiteType == Base.Enums.SiteTypeEnum.LibraryApp)
                        {
                            listQueryList = _web.Lists.Where(x => x.Hidden == false && x.BaseTemplate == 700).Include(includeList);
                        }
                        else
                        {
                            listQueryList = _web.Lists.Where(x => x.Hidden == false).Include(includeList);
                        }

                        spLists = _context.LoadQuery(listQueryList);

                        _context.ExecuteQueryCustomMivaVex();
                    }

                    foreach (var spList in spLists)
                    {
                        _lists.Add(new ClientList(this, spList, _context));
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged rather than thrown, and whatever was added before the
                    // failure stays cached.
                    LogManager.WriteException(ex, "Failed to load lists for " + AbsoluteUrl, true);
                }

                return _lists;
            }
        }

        public Guid? ParentWebId { get; }

        /// <summary>
        /// Drops references and empties the list caches; afterwards SiteCollection and
        /// ClientContext return null, and Lists returns the emptied list instead of reloading.
        /// </summary>
        public override void Dispose()
        {
            _site = null;
            _context = null;

            if (_lists != null)
            {
                _lists.Clear();
            }

            if (_listsWithUniquePermissions != null)
            {
                _listsWithUniquePermissions.Clear();
            }
        }

        public override void BreakRoleInheritance(bool copyRoleDefinitions)
        {
            // Role assignments are copied from the parent only when copyRoleDefinitions is set;
            // child scopes are not cleared.
            _web.BreakRoleInheritance(copyRoleDefinitions, false);
            // Sends the inheritance break in its own round trip.
            _context.ExecuteQueryCustomMivaVex();
        }

        public override void RestoreRoleInheritance()
        {
            // Resets inheritance on the server in its own round trip.
            _web.ResetRoleInheritance();
            _context.ExecuteQueryCustomMivaVex();
        }

        public override Guid ID => _web.Id;

        public override bool HasUniqueRoleAssignments => _web.HasUniqueRoleAssignments;

        public override IEnumerable<SPDocKitRoleAssignment> RoleAssignments
        {
            get
            {
                // In the LoadProcess profile, subsites that inherit permissions and every web of a
                // LibraryApp site report no role assignments, so only the root web and
                // uniquely-secured subsites are read.
                if (SharePointClientProfileScope.LoadProfile == Enums.ClientLoadProfileEnum.LoadProcess)
                {
                    if ((!HasUniqueRoleAssignments && !IsRootWeb) || SiteCollection.SiteType == Base.Enums.SiteTypeEnum.LibraryApp)
                        return new List<SPDocKitRoleAssignment>();
                }

                // Otherwise the assignments are built from the web's collection, using the site
                // collection's shared client object cache.
                return getSPDocKitRoleAssignments(_web.RoleAssignments, _context, SiteCollection.GetClientObjectCache());
            }
        }

        /// <summary>
        /// Same value as LastItemModifiedDate.
        /// </summary>
        public DateTime LastUpdated => _web.LastItemModifiedDate;

        public DateTime CreatedOn => _web.Created;

        public string WebTemplate => _web.WebTemplate;

        /// <summary>
        /// Compares ids rather than references, so any ClientWeb that wraps the root web reports
        /// true.
        /// </summary>
        public bool IsRootWeb => SiteCollection.RootWeb.ID.Equals(_web.Id);

        public void RemoveSiteUser(int principalId)
        {
            // Site users are removed at site collection level; this web only forwards the call.
            SiteCollection.RemoveUser(principalId);
        }

        public void RemoveSiteUser(ClientUser user)
        {
            SiteCollection.RemoveUser(user);
        }

        public override void RemoveRoleAssignmentsById(ClientPrincipal principal)
        {
            // Deletes the principal's whole assignment on this web, every role binding at once.
            _web.RoleAssignments.GetByPrincipalId(principal.ID).DeleteObject();

            _context.ExecuteQueryCustomMivaVex();
        }

        public override void RemoveRoleAssignmentsFromCurrentScopeOnly(ClientPrincipal principal)
        {
            // The bindings are read first because the loop needs their kinds; the Guest kind
            // (limited access) is kept and every other binding is removed, so the principal keeps
            // its assignment entry but loses its permission levels here.
            var roleAssignment = _web.RoleAssignments.GetByPrincipalId(principal.ID);
            var roleDefinitions = _context.LoadQuery(roleAssignment.RoleDefinitionBindings);
            _context.ExecuteQueryCustomMivaVex();

            foreach (var roleDefinition in roleDefinitions)
            {
                if (roleDefinition.RoleTypeKind != RoleType.Guest)
                    roleAssignment.RoleDefinitionBindings.Remove(roleDefinition);
            }

            // Update queues the changed bindings and the second query call sends them; this also
            // runs when only Guest bindings existed and nothing was removed.
            roleAssignment.Update();

            _context.ExecuteQueryCustomMivaVex();
        }

        public void RemoveAllRoleAssignmentsExceptForDefaultSPGroups()
        {
            // A web that inherits permissions has no assignments of its own to remove.
            if (!HasUniqueRoleAssignments)
                return;

            var spGroups = new List<ClientGroup> { SiteOwnersGroup, SiteMembersGroup, SiteVisitorsGroup };
            // Missing default groups come back as null from their getters and are dropped before
            // their ids are collected.
            var defaultSpGroupsIds = spGroups.Where(x => x != null).Select(x => x.ID).ToList();
            foreach (var roleAssigment in RoleAssignments)
            {
                // Every member, user or group, whose id is not a default group id has its
                // assignment deleted through the wrapper.
                if (!defaultSpGroupsIds.Contains(roleAssigment.Member.ID))
                    roleAssigment.DeleteObject();
            }
        }

        public override void AddRoleAssignment(ClientPrincipal principal, List<SPDocKitRoleDefinition> roles)
        {
            // Role definitions are looked up on the root web and matched by ID; requested roles
            // with no match there are left out without error.
            var roleDefs = SiteCollection.RootWeb.RoleDefinitions.Where(x => roles.Any(y => y.ID == x.ID)).ToList();
            AddRoleAssignment(_web, _context, principal, roleDefs);
        }

        public override ClientPrincipal ResolvePrincipal(int principalSpID, Base.Enums.PrincipalTypeEnum principalType)
        {
            // Only SharePointGroup resolves to a group; every other principal type is looked up
            // among site users by id.
            if (principalType == Base.Enums.PrincipalTypeEnum.SharePointGroup)
            {
                var group = _web.SiteGroups.GetById(principalSpID);
                _context.Load(group, ClientGroup.IncludeExpression);
                _context.ExecuteQueryCustomMivaVex();

                return new ClientGroup(group, _context);
            }
            else
            {
                var user = _web.SiteUsers.GetById(principalSpID);
                _context.Load(user, ClientUser.GetIncludeExpression());
                _context.ExecuteQueryCustomMivaVex();

                return new ClientUser(user, _context);
            }
        }

        public void InvalidateCachedSiteUsers()
        {
            // In LoadProcess the user cache belongs to the root web, so a subsite forwards the
            // invalidation there.
            if (SharePointClientProfileScope.LoadProfile == Enums.ClientLoadProfileEnum.LoadProcess)
                if (!IsRootWeb)
                {
                    SiteCollection.RootWeb.InvalidateCachedSiteUsers();
                    return;
                }
            _forceLoadSiteUsers = true;
        }

        public IEnumerable<ClientUser> SiteUsers
        {
            get
            {
                //Site users are maintained at the root web only
                if (SharePointClientProfileScope.LoadProfile == Enums.ClientLoadProfileEnum.LoadProcess)
                    if (!IsRootWeb)
                        return SiteCollection.RootWeb.SiteUsers;

                // Loads on the first read and again after InvalidateCachedSiteUsers; the flag is
                // cleared before SiteUsersLoader runs.
                if (_siteUsers == null || _forceLoadSiteUsers)
                {
                    _forceLoadSiteUsers = false;
                    var siteUsersLoader = new SiteUsersLoader(_context, this);
                    _siteUsers = siteUsersLoader.LoadSiteUsers();
                }

                return _siteUsers;
            }
        }

        /// <summary>
        /// Filters the same cached users into a new list on each read.
        /// </summary>
        public IEnumerable<ClientUser> ExternalUsers
            => SiteUsers.Where(u => u.IsExternalUser).ToList();

        /// <summary>
        /// All group lookups are queued and sent in one query call; unlike FindSiteUsers, no name
        /// gets its own exception scope.
        /// </summary>
        public IEnumerable<ClientGroup> FindSiteGroups(IEnumerable<string> groupNames)
        {
            var grps = new List<ClientGroup>();
            foreach (var groupName in groupNames)
            {
                var group = _web.SiteGroups.GetByName(groupName);
                _context.Load(group, ClientGroup.IncludeExpression);

                grps.Add(new ClientGroup(group, _context));
            }

            _context.ExecuteQueryCustomMivaVex();

            return grps;
        }

        public void AddGroupPermissions(ClientGroup spGroup, long basePermissionFlag, string permissionLevelName)
        {
            // A null group throws ArgumentException; the permission level is then matched on the
            // root web by name ignoring case.
            if (spGroup == null)
                throw new ArgumentException("group");

            //get the relevent role definition
            var roleDefs = SiteCollection.RootWeb.RoleDefinitions
                .Where(x => string.Compare(x.Name, permissionLevelName, StringComparison.OrdinalIgnoreCase) == 0)
                .ToList();

            // No matching permission level throws ArgumentOutOfRangeException before anything is
            // sent.
            if (!roleDefs.Any())
                throw new ArgumentOutOfRangeException("permissionName");

            AddRoleAssignment(_web, _context, spGroup, roleDefs);
        }

        public ClientList GetListByName(string listName)
        {
            var includeList = ClientList.GetIncludeExpression(true);
            // Title is compared on the server; only the first match is wrapped, and null is
            // returned when no list has that title.
            var listQueryList = _web.Lists.Where(x => x.Title == listName).Include(includeList);
            var spLists = _context.LoadQuery(listQueryList);
            _context.ExecuteQueryCustomMivaVex();

            var spList = spLists.FirstOrDefault();
            if (spList != null)
                return new ClientList(this, spList, _context);

            return null;
        }

        private string _getObjectSpId(string spId)
        {
            // Maps the all-zero GUID string to null, so an unset id counts as absent in
            // _determineResourceObjectType.
            return string.Equals(spId, "00000000-0000-0000-0000-000000000000") ? null : spId;
        }

        public IEnumerable<AccessRequestInfo> GetAccessRequests()
        {
            // Loads the request items and passes them to FormatAccessRequests.
            var itemCollection = _getAccessRequests();
            return FormatAccessRequests(itemCollection);
        }

        public IEnumerable<AccessRequestInfo> FormatAccessRequests(ListItemCollection listItems)
        {
            // A null collection gives an empty result rather than an exception.
            if (listItems == null)
                return new List<AccessRequestInfo>();

            // Items whose RequestedForUserId is not positive are skipped; the cast needs that
            // field to hold an int.
            var requests = listItems
                .Where(x => (int)x["RequestedForUserId"] > 0).ToList();

            // The approver is fetched once, in its own round trip, and shared by every request.
            var approver = _getApprover(Base.Enums.ClientObjectModelVersionEnum.SPO);

            var result = requests
                .ConvertAll(request =>
                {
                    // Ids pass through _getObjectSpId so unset ones become null; for example, an
                    // all-zero item id with a real list id gives a null item id and ObjectType
                    // List.
                    var itemSpId = _getObjectSpId(request["RequestedListItemId"].ToString());
                    var listSpId = _getObjectSpId(request["RequestedListId"].ToString());
                    var webSpId = _getObjectSpId(request["RequestedWebId"].ToString());

                    return new AccessRequestInfo
                    {
                        RequestId = request["RequestId"].ToString(),
                        RequestStatus = (AccessRequestStatusEnum)request["Status"],
                        RequestDate = ((DateTime?)request["RequestDate"])?.ToUniversalTime(),

                        RequestedFor = request["RequestedForDisplayName"].ToString(),
                        RequestedForIdentifier = request["RequestedFor"].ToString(),
                        RequestedForUserId = (int)request["RequestedForUserId"],

                        RequestedResourceUrl = ((FieldUrlValue)request["RequestedObjectUrl"]).Url,
                        RequestedResource = request["RequestedObjectTitle"].ToString(),

                        Approver = approver,
                        ObjectIdentity = new ClientObjectIdentity
                        {
                            ListItemSpId = itemSpId,
                            ListSpId = listSpId,
                            SubsiteSpId = webSpId,
                            SiteCollectionSpId = ObjectIdentity.SiteCollectionSpId,
                            SiteUrl = ObjectIdentity.SiteUrl,
                            TenantId = ObjectIdentity.TenantId,
                            ObjectType = _determineResourceObjectType(webSpId, listSpId, itemSpId)
                        }
                    };
                });

            return result;
        }

        private string _getApprover(Base.Enums.ClientObjectModelVersionEnum version)
        {
            // FormatAccessRequests always passes SPO, so there the RequestAccessEmail branch is
            // taken; other versions get no address.
            if (version == Base.Enums.ClientObjectModelVersionEnum.SPO2013 ||
               version == Base.Enums.ClientObjectModelVersionEnum.SPO2013Tenant ||
               version == Base.Enums.ClientObjectModelVersionEnum.SPO)
            {
                _context.Load(_web, x => x.RequestAccessEmail);
                _context.ExecuteQueryCustomMivaVex();
                return _web.RequestAccessEmail;
            }

            return "";
        }

        private Base.Enums.SPO.SharePointObjectTypeEnum _determineResourceObjectType(string subsiteSpId, string listSpId, string listItemSpId)
        {
            // Checks from the most to the least specific id: item, then list, then web; Unknown
            // results only when all three are null or empty.
            if (!string.IsNullOrEmpty(listItemSpId))
                return Base.Enums.SPO.SharePointObjectTypeEnum.ListItem;
            if (!string.IsNullOrEmpty(listSpId))
                return Base.Enums.SPO.SharePointObjectTypeEnum.List;
            if (!string.IsNullOrEmpty(subsiteSpId))
                return Base.Enums.SPO.SharePointObjectTypeEnum.Web;

            return Base.Enums.SPO.SharePointObjectTypeEnum.Unknown;
        }

        public void UpdateAccessRequest(string accessRequestId, AccessRequestStatusEnum accessRequestStatus)
        {
            // First throws when no item has the id; that and any failure while saving are rethrown
            // as AccessRequestRetrievalException with the original as the inner exception.
            var requestCollection = _getAccessRequests();
            try
            {
                var requestItem = requestCollection.First(x => x["RequestId"].ToString() == accessRequestId);
                if (accessRequestStatus == AccessRequestStatusEnum.Approved)
                {
                    // An approval also records the current user, which can add a round trip inside
                    // CurrentUser.
                    requestItem["ApprovedBy"] = FieldUserValue.FromUser(CurrentUser().LoginName);
                }

                requestItem["Status"] = (int)accessRequestStatus;
                // Modified is written explicitly as the current UTC time along with the new
                // status.
                requestItem["Modified"] = DateTime.UtcNow;
                requestItem.Update();

                _context.ExecuteQueryCustomMivaVex();
            }
            catch(Exception ex)
            {
                throw new AccessRequestRetrievalException($"Error while trying to retrieve an access request with the ID {accessRequestId}.\n", ex);
            }
        }

        public void RemoveSiteGroup(int principalId)
        {
            // Group removal is done at site collection level; the overloads below forward the same
            // way.
            SiteCollection.RemoveGroup(principalId);
        }

        public void RemoveSiteGroup(ClientGroup group)
        {
            SiteCollection.RemoveGroup(group);
        }

        public void RemoveSiteGroup(string groupName)
        {
            SiteCollection.RemoveGroup(groupName);
        }

        public ClientUser CurrentUser()
        {
            // The current user is loaded once and afterwards reused from the web object.
            if (!_web.IsObjectPropertyInstantiated("CurrentUser.Id"))
            {
                _context.Load(_web.CurrentUser, ClientUser.GetIncludeExpression());
                _context.ExecuteQueryCustomMivaVex();
            }

            return new ClientUser(_web.CurrentUser, _context);
        }

        public ClientList GetListByID(Guid id)
        {
            // No existence check is made before the query call.
            var list = _web.Lists.GetById(id);
            _context.Load(list, ClientList.GetIncludeExpression(true));
            _context.ExecuteQueryCustomMivaVex();
            return new ClientList(this, list, _context);
        }

        public void AddPermissionLevel(string name, string description, IEnumerable<Enums.PermissionTypesEnum> basePermissions)
        {
            try
            {
                var roleInfo = new RoleDefinitionCreationInformation();
                roleInfo.Name = name;
                roleInfo.Description = description;
                roleInfo.BasePermissions = new Microsoft.SharePoint.Client.BasePermissions();
                foreach (var basePermission in basePermissions)
                {
                    // Each value is mapped to PermissionKind by name, so the two enums must share
                    // member names; an unmatched name makes Enum.Parse throw, and that, like any
                    // failure here, is rethrown as ClientException.
                    roleInfo.BasePermissions.Set((PermissionKind)Enum.Parse(typeof(PermissionKind), basePermission.ToString()));
                }

                _web.RoleDefinitions.Add(roleInfo);
                _context.ExecuteQueryCustomMivaVex();
            }
            catch (Exception ex)
            {
                throw new ClientException(ex);
            }
        }

        public IEnumerable<ClientWeb> SubSites
        {
            get
            {
                // Cached after the first read.
                if (_subSites != null)
                    return _subSites;

                _subSites = new List<ClientWeb>();
                IEnumerable<Web> spWebs;

                // Outside Structure, subsites with unique permissions get the include expression
                // built from true, except on LibraryApp sites where both queries use false; both
                // queries run in one round trip.
                if (SharePointClientProfileScope.LoadProfile != Enums.ClientLoadProfileEnum.Structure)
                {
                    var includeLwup = GetIncludeExpression(SiteCollection.SiteType != Base.Enums.SiteTypeEnum.LibraryApp);
                    var includeList = GetIncludeExpression(false);
                    var webQueryLwup = _web.Webs.Where(x => x.HasUniqueRoleAssignments).Include(includeLwup);
                    var webQueryList = _web.Webs.Where(x => !x.HasUniqueRoleAssignments).Include(includeList);
                    var webWithUniquePermissionsQuery = _context.LoadQuery(webQueryLwup);
                    var webWithoutUniquePermissionsQuery = _context.LoadQuery(webQueryList);
                    _context.ExecuteQueryCustomMivaVex();

                    spWebs = webWithUniquePermissionsQuery.Union(webWithoutUniquePermissionsQuery);
                }
                else
                {
                    // The Structure profile loads all child webs in one plain query.
                    var includeList = GetIncludeExpression(false);
                    var webQueryList = _web.Webs.Include(includeList);
                    spWebs = _context.LoadQuery(webQueryList);
                    _context.ExecuteQueryCustomMivaVex();
                }

                foreach (var spWeb in spWebs)
                {
                    // Each child shares this web's site collection and context and records this
                    // web's ID as its parent.
                    _subSites.Add(new ClientWeb(SiteCollection, spWeb, ID, _context));
                }
                return _subSites;
            }
        }

        public ClientList GetListFromUrl(string url)
        {
            // The list is resolved from a URL and loaded with the include expression built with
            // true.
            var list = _web.GetList(url);
            _context.Load(list, ClientList.GetIncludeExpression(true));
            _context.ExecuteQueryCustomMivaVex();
            return new ClientList(this, list, _context);
        }

        public override void RemoveRoleDefinitionFromRoleAssigment(SPDocKitRoleDefinition roleDefinition, SPDocKitRoleAssignment roleAssignment, ClientPrincipal principal)
        {
            RemoveRoleDefinitionFromRoleAssigment(_web, roleDefinition, roleAssignment, principal);
        }

        public ClientUser Author
        {
            get
            {
                try
                {
                    // Any failure while loading the author makes this property return null.
                    if (!_web.IsObjectPropertyInstantiated("Author"))
                    {
                        _context.Load(_web, x => x.Author);
                        _context.ExecuteQueryCustomMivaVex();
                    }

                    return new ClientUser(_web.Author, _context);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public DateTime LastItemModifiedDate => _web.LastItemModifiedDate;

        /// <summary>
        /// Exposes the raw Web to other code in the assembly; RoleDefinitions reads through it.
        /// </summary>
        internal Web Web => _web;

        public StorageMetrics StorageMetrics
        {
            get
            {
                try
                {
                    // The root folder's storage metrics are loaded once; any failure gives null.
                    if (!_web.RootFolder.IsObjectPropertyInstantiated("StorageMetrics"))
                    {
                        _context.Load(_web.RootFolder, f => f.StorageMetrics);
                        _context.ExecuteQueryCustomMivaVex();
                    }

                    return _web.RootFolder.StorageMetrics;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public void RemoveAnonymousLink(string objectUrl, bool isEditLink)
        {
            // The static helper queues the deletion on this context, and the query call sends it.
            Web.DeleteAnonymousLinkForObject(_context, objectUrl, isEditLink, true);
            _context.ExecuteQueryCustomMivaVex();
        }

        public void RemoveOrganizationLink(string objectUrl, bool isEditLink)
        {
            Web.DestroyOrganizationSharingLink(_context, objectUrl, isEditLink, true);
            _context.ExecuteQueryCustomMivaVex();
        }

        public void RemoveSpecificPeopleSharingLink(string shareId, ClientListItem item)
        {
            // The whole request is built inside the retry delegate, so each attempt creates a new
            // executor, fetches a new digest and resends the body.
            RetryHelper.RetryWebRequest(() =>
            {
                // The trailing slash is trimmed so the appended REST path has no double slash; the
                // item's own web URL is used, not this web's.
                var siteUri = item.CurrentWeb.AbsoluteUrl.TrimEnd('/');
                var url = new Uri(siteUri + string.Format("/_api/web/Lists('{0}')/GetItemByID('{1}')/UnshareLink", item.ParentList.ID, item.ItemId));

                using (var request = _context.WebRequestExecutorFactory.CreateWebRequestExecutor(_context,
                    url.ToString()))
                {
                    request.RequestContentType = "application/json;odata=verbose";
                    request.WebRequest.AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip;

                    // The forced-authentication header is added only in the default authentication
                    // mode.
                    if (_context.AuthenticationMode == ClientAuthenticationMode.Default)
                    {
                        request.RequestHeaders[
                                "X-RequestForceAuthentication"] =
                            "true";
                    }

                    if (_context.FormDigestHandlingEnabled)
                    {
                        if (_context.FormDigestHandlingEnabled)
                        {
                            // The digest is obtained synchronously by blocking on the task; a null
                            // digest leaves the header unset.
                            var digest = _context.GetRequestDigest().GetAwaiter().GetResult();
                            if (digest != null)
                            {
                                request.RequestHeaders["X-RequestDigest"] = digest;
                            }
                        }
                    }
                    // Doubled braces escape literal braces in string.Format, so the body is a
                    // small JSON object with linkKind 6 and the share id.
                    var batchJSON = string.Format("{{ \"linkKind\": 6, \"shareId\" : \"{0}\"}}", shareId);
                    var memoryStream = new MemoryStream();
                    var writer = new StreamWriter(memoryStream);
                    writer.Write(batchJSON);
                    // Flush moves the buffered text into the memory stream; without it the stream
                    // could still be empty when copied.
                    writer.Flush();

                    using (var requestStream = request.GetRequestStream())
                    {
                        requestStream.Write(memoryStream.ToArray(), 0, (int)memoryStream.Length);
                        requestStream.Flush();
                    }

                    request.Execute();

                    using (var responseStream = request.GetResponseStream())
                    {
                        using (var reader = new StreamReader(responseStream))
                        {
                            // Any status other than 200 OK throws, with the response body in the
                            // message.
                            if (request.StatusCode != HttpStatusCode.OK)
                                throw new Exception("Unable to unshare link. Response status code: " + request.StatusCode + " Body: " + reader.ReadToEnd());
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Posts the link id, link setting and audience to the item's ShareLink endpoint; the
        /// audience is exactly the principals passed in.
        /// </summary>
        public void RemoveUsersFromSpecificSharingLink(string shareId, ClientListItem item, List<PrincipalInfo> principals, int specificLinkSetting)
        {
            RetryHelper.RetryWebRequest(() =>
            {
                var requestUrl = new Uri($"{item.CurrentWeb.AbsoluteUrl.TrimEnd('/')}/_api/web/Lists('{item.ParentList.ID}')/GetItemById('{item.ItemId}')/ShareLink");

                // Headers and digest are set up the same way as in
                // RemoveSpecificPeopleSharingLink.
                using (var request = _context.WebRequestExecutorFactory.CreateWebRequestExecutor(_context,
                    requestUrl.ToString()))
                {
                    request.RequestContentType = "application/json;odata=verbose";
                    request.WebRequest.AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip;

                    if (_context.AuthenticationMode == ClientAuthenticationMode.Default)
                    {
                        request.RequestHeaders[
                                "X-RequestForceAuthentication"] =
                            "true";
                    }

                    if (_context.FormDigestHandlingEnabled)
                    {
                        if (_context.FormDigestHandlingEnabled)
                        {
                            var digest = _context.GetRequestDigest().GetAwaiter().GetResult();
                            if (digest != null)
                            {
                                request.RequestHeaders["X-RequestDigest"] = digest;
                            }
                        }
                    }

                    var memoryStream = new MemoryStream();
                    var writer = new StreamWriter(memoryStream);
                    // Guid.Parse throws FormatException on a malformed shareId before anything is
                    // written to the request.
                    var batchJSON = JsonConvert.SerializeObject(new
                    {
                        request = new
                        {
                            createLink = true,
                            shareLinkRequest = new
                            {
                                shareId = Guid.Parse(shareId),
                                linkKind = 6,
                                createLink = true,
                                specificSetting = specificLinkSetting,
                                audienceSettings = new
                                {
                                    users = principals
                                        .Select(p =>
                                        {
                                            // EnsureUser runs during serialization, one query per
                                            // principal and again on each retry; a principal that
                                            // cannot be ensured aborts the attempt.
                                            var user = EnsureUser(p.Name);
                                            return new
                                            {
                                                email = user.Email,
                                                loginName = user.LoginName,
                                                title = user.Name,
                                                userId = user.ID,
                                                isExternal = p.ExternalUser,
                                                principalType = user.User.PrincipalType
                                            };
                                        })
                                        .ToList()
                                }
                            }
                        }
                    }, Formatting.None);
                    // Flush moves the JSON from the writer into the memory stream before it is
                    // copied.
                    writer.Write(batchJSON);
                    writer.Flush();

                    using (var requestStream = request.GetRequestStream())
                    {
                        requestStream.Write(memoryStream.ToArray(), 0, (int)memoryStream.Length);
                        requestStream.Flush();
                    }

                    request.Execute();

                    using (var responseStream = request.GetResponseStream())
                    {
                        using (var reader = new StreamReader(responseStream))
                        {
                            // A status other than 200 OK throws with the response body, as in the
                            // unshare call.
                            if (request.StatusCode != HttpStatusCode.OK)
                                throw new Exception("Unable to remove user from specific sharing link. Response status code: " + request.StatusCode + " Body: " + reader.ReadToEnd());
                        }
                    }
                }
            });
        }

        /// <summary>
        /// The setter replaces the context used by every later call on this web; Dispose sets it to
        /// null.
        /// </summary>
        public ClientContext ClientContext
        {
            get => _context;
            set => _context = value;
        }
    }
}
