// Stand-in for the SharePoint client object model's objects (Microsoft.SharePoint.Client: Site, Web,
// List, ListItem, security principals and role objects), which no registry here serves. The README
// names it. Each object holds the values set on it; there is no server behind it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint.Client
{
    /// <summary>
    /// Every change on these objects takes effect at once on the held values, and the Update
    /// methods here do nothing; the library instead queues each change and applies it on the server
    /// at ExecuteQuery.
    /// </summary>
    public class SecurableObject : ClientObject
    {
        public SecurableObject(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public bool HasUniqueRoleAssignments { get; set; }
        public RoleAssignmentCollection RoleAssignments => _roleAssignments ?? (_roleAssignments = new RoleAssignmentCollection(Context, null));
        private RoleAssignmentCollection _roleAssignments;

        /// <summary>Gives the object its own role assignments, copying the ones it held when asked.</summary>
        public virtual void BreakRoleInheritance(bool copyRoleAssignments, bool clearSubscopes)
        {
            // The library copies the parent's assignments when asked; with no parent here, copying
            // means keeping the ones already held, and clearSubscopes is ignored.
            HasUniqueRoleAssignments = true;
            if (!copyRoleAssignments) RoleAssignments.Clear();
        }

        /// <summary>
        /// Only clears the assignments, where the library makes the object take its parent's again.
        /// </summary>
        public virtual void ResetRoleInheritance()
        {
            HasUniqueRoleAssignments = false;
            RoleAssignments.Clear();
        }

        /// <summary>The permissions that the role assignments held for the user (or a group holding
        /// the user) grant.</summary>
        public ClientResult<BasePermissions> GetUserEffectivePermissions(string userName)
        {
            // Only the assignments on this object count; inheritance, site collection admin rights
            // and anonymous access add nothing, unlike the server's answer.
            var result = new BasePermissions();
            foreach (var assignment in RoleAssignments)
            {
                var member = assignment.Member;
                bool applies = string.Equals(member?.LoginName, userName, StringComparison.OrdinalIgnoreCase)
                    || (member is Group g && g.Users.Any(u => string.Equals(u.LoginName, userName, StringComparison.OrdinalIgnoreCase)));
                if (!applies) continue;
                foreach (var definition in assignment.RoleDefinitionBindings)
                    foreach (PermissionKind kind in Enum.GetValues(typeof(PermissionKind)))
                        if (kind != PermissionKind.EmptyMask && kind != PermissionKind.FullMask && definition.BasePermissions.Has(kind)) result.Set(kind);
            }
            return new ClientResult<BasePermissions>(result);
        }
    }

    public enum PermissionKind
    {
        EmptyMask = 0, ViewListItems = 1, AddListItems = 2, EditListItems = 3, DeleteListItems = 4, ApproveItems = 5,
        OpenItems = 6, ViewVersions = 7, DeleteVersions = 8, CancelCheckout = 9, ManagePersonalViews = 10,
        ManageLists = 12, ViewFormPages = 13, AnonymousSearchAccessList = 14, Open = 17, ViewPages = 18,
        AddAndCustomizePages = 19, ApplyThemeAndBorder = 20, ApplyStyleSheets = 21, ViewUsageData = 22,
        CreateSSCSite = 23, ManageSubwebs = 24, CreateGroups = 25, ManagePermissions = 26, BrowseDirectories = 27,
        BrowseUserInfo = 28, AddDelPrivateWebParts = 29, UpdatePersonalWebParts = 30, ManageWeb = 31,
        AnonymousSearchAccessWebLists = 32, UseClientIntegration = 37, UseRemoteAPIs = 38, ManageAlerts = 39,
        CreateAlerts = 40, EditMyUserInfo = 41, EnumeratePermissions = 63, FullMask = 65
    }

    /// <summary>A set of permission kinds; kind n is bit n - 1.</summary>
    public class BasePermissions : ClientValueObject
    {
        private ulong _mask;

        public void Set(PermissionKind perm)
        {
            if (perm == PermissionKind.FullMask) _mask = ulong.MaxValue;
            else if (perm == PermissionKind.EmptyMask) _mask = 0;
            else _mask |= 1UL << ((int)perm - 1);
        }

        public bool Has(PermissionKind perm)
        {
            if (perm == PermissionKind.EmptyMask) return true;
            if (perm == PermissionKind.FullMask) return _mask == ulong.MaxValue;
            return (_mask & (1UL << ((int)perm - 1))) != 0;
        }
    }

    public enum RoleType { None = 0, Guest = 1, Reader = 2, Contributor = 3, WebDesigner = 4, Administrator = 5, Editor = 6, WebOnlyLimitedAccess = 7 }
    public enum BaseType { None = -1, GenericList = 0, DocumentLibrary = 1, Unused = 2, DiscussionBoard = 3, Survey = 4, Issue = 5 }
    public enum FileSystemObjectType { Invalid = -1, File = 0, Folder = 1, Web = 2 }
    public enum DraftVisibilityType { Reader = 0, Author = 1, Approver = 2 }
    [Flags]
    public enum AuditMaskType { None = 0, CheckOut = 1, CheckIn = 2, View = 4, Delete = 8, Update = 16, ProfileChange = 32, ChildDelete = 64, SchemaChange = 128, SecurityChange = 256, Undelete = 512, Workflow = 1024, Copy = 2048, Move = 4096, Search = 8192, All = -1 }

    public class Audit : ClientObject
    {
        public Audit(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public AuditMaskType AuditFlags { get; set; }
    }

    public class UsageInfo : ClientValueObject
    {
        public long Storage { get; set; }
        public double StoragePercentageUsed { get; set; }
    }

    public class Site : ClientObject
    {
        public Site(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public Guid Id { get; set; }
        public string Url { get; set; }
        public string ServerRelativeUrl { get; set; }
        /// <summary>
        /// Made on first use from the site's Url and ServerRelativeUrl at that moment; later
        /// changes to those on the site do not reach it.
        /// </summary>
        public Web RootWeb => _rootWeb ?? (_rootWeb = new Web(Context, null) { Url = Url, ServerRelativeUrl = ServerRelativeUrl });
        private Web _rootWeb;
        public User Owner { get; set; }
        public bool ShareByEmailEnabled { get; set; }
        public bool ShareByLinkEnabled { get; set; }
        public Guid GroupId { get; set; }
        public Guid RelatedGroupId { get; set; }
        public Guid HubSiteId { get; set; }
        public bool IsHubSite { get; set; }
        public int CompatibilityLevel { get; set; }
        public string LockIssue { get; set; }
        public bool ReadOnly { get; set; }
        public bool AllowSelfServiceUpgrade { get; set; }
        public bool AllowDesigner { get; set; }
        public bool AllowMasterPageEditing { get; set; }
        public bool AllowRevertFromTemplate { get; set; }
        public bool ShowUrlStructure { get; set; }
        public Audit Audit { get; set; }
        public UsageInfo Usage { get; set; } = new UsageInfo();

        /// <summary>
        /// Only webs reachable from RootWeb through Webs, depth first, are searched, and a missing
        /// id throws at once instead of at ExecuteQuery.
        /// </summary>
        public Web OpenWebById(Guid gWebId)
            => (RootWeb.Id == gWebId ? RootWeb : RootWeb.AllWebs().FirstOrDefault(w => w.Id == gWebId))
               ?? throw new ServerException($"Web {gWebId} not found.", "System.IO.FileNotFoundException", -2147024894);

        /// <summary>The web at the server-relative or site-relative URL among those the root web holds.</summary>
        public Web OpenWeb(string strUrl)
        {
            // Matches by suffix of ServerRelativeUrl, ignoring case, and takes the first hit in
            // depth-first order: 'team/sub' finds a web at '/sites/a/team/sub', where the library
            // opens the web at exactly the given URL.
            var wanted = (strUrl ?? "").Trim('/');
            if (wanted.Length == 0) return RootWeb;
            return RootWeb.AllWebs().FirstOrDefault(w => (w.ServerRelativeUrl ?? "").Trim('/').EndsWith(wanted, StringComparison.OrdinalIgnoreCase))
                   ?? throw new ServerException($"File Not Found: {strUrl}", "System.IO.FileNotFoundException", -2147024894);
        }
    }

    public class Web : SecurableObject
    {
        public Web(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public Guid Id { get; set; }
        public string Url { get; set; }
        public string ServerRelativeUrl { get; set; }
        public string Title { get; set; }
        public string WebTemplate { get; set; }
        public string RequestAccessEmail { get; set; }
        public DateTime Created { get; set; }
        public DateTime LastItemModifiedDate { get; set; }
        public BasePermissions EffectiveBasePermissions { get; set; } = new BasePermissions();
        public User Author { get; set; }
        public User CurrentUser { get; set; }
        public Group AssociatedOwnerGroup { get; set; }
        public Group AssociatedMemberGroup { get; set; }
        public Group AssociatedVisitorGroup { get; set; }
        public Folder RootFolder => _rootFolder ?? (_rootFolder = new Folder(Context, null) { ServerRelativeUrl = ServerRelativeUrl });
        private Folder _rootFolder;
        public PropertyValues AllProperties => _allProperties ?? (_allProperties = new PropertyValues(Context, null));
        private PropertyValues _allProperties;
        public UserCollection SiteUsers => _siteUsers ?? (_siteUsers = new UserCollection(Context, null));
        private UserCollection _siteUsers;
        public GroupCollection SiteGroups => _siteGroups ?? (_siteGroups = new GroupCollection(Context, null));
        private GroupCollection _siteGroups;
        public RoleDefinitionCollection RoleDefinitions => _roleDefinitions ?? (_roleDefinitions = new RoleDefinitionCollection(Context, null));
        private RoleDefinitionCollection _roleDefinitions;
        public ListCollection Lists => _lists ?? (_lists = new ListCollection(Context, null));
        private ListCollection _lists;
        public WebCollection Webs => _webs ?? (_webs = new WebCollection(Context, null));
        private WebCollection _webs;

        internal IEnumerable<Web> AllWebs() => Webs.SelectMany(w => new[] { w }.Concat(w.AllWebs()));

        public void Update() { }

        /// <summary>The hidden list of the site's users and groups.</summary>
        public List SiteUserInfoList => _siteUserInfoList ?? (_siteUserInfoList = new List(Context, null) { Title = "User Information List", BaseTemplate = 112 });
        /// <summary>
        /// This list starts empty and is neither one of Lists nor filled from SiteUsers, unlike the
        /// library's list, which holds the site's users as items.
        /// </summary>
        private List _siteUserInfoList;

        /// <summary>The catalog list of the given template type among the lists the web holds.</summary>
        public List GetCatalog(int typeCatalog) => Lists.AsEnumerable().FirstOrDefault(l => l.BaseTemplate == typeCatalog)
            ?? throw new ServerException($"Catalog {typeCatalog} not found.", "System.ArgumentException", -2147024809);

        /// <summary>The site user with the login name (or the name after its claims prefix); one is
        /// added to the site's users when none is held, as SharePoint adds a resolved user.</summary>
        public User EnsureUser(string logonName)
        {
            // A held login name also matches when the part after its first '|' equals logonName. A
            // new user gets the id one above the highest held, or 1 when none: held ids 3 and 7
            // give 8.
            var user = SiteUsers.AsEnumerable().FirstOrDefault(u => string.Equals(u.LoginName, logonName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(u.LoginName?.Substring(u.LoginName.IndexOf('|') + 1), logonName, StringComparison.OrdinalIgnoreCase));
            if (user == null)
            {
                user = new User(Context, null) { LoginName = logonName, Title = logonName, PrincipalType = Utilities.PrincipalType.User, Id = SiteUsers.Count == 0 ? 1 : SiteUsers.Max(u => u.Id) + 1 };
                SiteUsers.AddItem(user);
            }
            return user;
        }

        public User GetUserById(int userId) => SiteUsers.GetById(userId);

        /// <summary>
        /// Compares with each list's RootFolder.ServerRelativeUrl, trailing slashes dropped;
        /// List.RootFolder starts with no URL, so a list is found only once that URL has been set
        /// on it.
        /// </summary>
        public List GetList(string strUrl)
            => Lists.AsEnumerable().FirstOrDefault(l => string.Equals(l.RootFolder.ServerRelativeUrl?.TrimEnd('/'), strUrl?.TrimEnd('/'), StringComparison.OrdinalIgnoreCase))
               ?? throw new ServerException($"File Not Found: {strUrl}", "System.IO.FileNotFoundException", -2147024894);

        /// <summary>
        /// Both do nothing and answer true, where the library removes the sharing link on the
        /// server.
        /// </summary>
        public static ClientResult<bool> DeleteAnonymousLinkForObject(ClientRuntimeContext context, string url, bool isEditLink, bool removeAssociatedSharingLinkGroup) => new ClientResult<bool>(true);
        public static ClientResult<bool> DestroyOrganizationSharingLink(ClientRuntimeContext context, string url, bool isEditLink, bool removeAssociatedSharingLinkGroup) => new ClientResult<bool>(true);
    }

    public class WebCollection : ClientObjectCollection<Web>
    {
        public WebCollection(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
    }

    public class Principal : ClientObject
    {
        public Principal(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public int Id { get; set; }
        public string LoginName { get; set; }
        public string Title { get; set; }
        public Utilities.PrincipalType PrincipalType { get; set; }
        public bool IsHiddenInUI { get; set; }
        /// <summary>The principal as its own type (User or Group).</summary>
        public Principal TypedObject => this;
    }

    public class UserIdInfo : ClientValueObject
    {
        public string NameId { get; set; }
        public string NameIdIssuer { get; set; }
    }

    public class User : Principal
    {
        public User(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public string Email { get; set; }
        public bool IsSiteAdmin { get; set; }
        public UserIdInfo AadObjectId { get; set; }
        public bool IsEmailAuthenticationGuestUser { get; set; }
        public bool IsShareByEmailGuestUser { get; set; }
        public GroupCollection Groups => _groups ?? (_groups = new GroupCollection(Context, null));
        private GroupCollection _groups;
        public void Update() { }
    }

    public class Group : Principal
    {
        public Group(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public string Description { get; set; }
        public Principal Owner { get; set; }
        public bool AllowMembersEditMembership { get; set; }
        public bool AllowRequestToJoinLeave { get; set; }
        public bool AutoAcceptRequestToJoinLeave { get; set; }
        public bool OnlyAllowMembersViewMembership { get; set; }
        public string RequestToJoinLeaveEmailSetting { get; set; }
        public UserCollection Users => _users ?? (_users = new UserCollection(Context, null));
        private UserCollection _users;
        public void Update() { }
    }

    public class GroupCreationInformation
    {
        public string Title { get; set; }
        public string Description { get; set; }
    }

    public class UserCollection : ClientObjectCollection<User>
    {
        public UserCollection(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }

        public User GetById(int id) => this.AsEnumerable().FirstOrDefault(u => u.Id == id)
            ?? throw new ServerException("User cannot be found.", "System.ArgumentException", -2146232832);

        public User GetByLoginName(string loginName) => this.AsEnumerable().FirstOrDefault(u => string.Equals(u.LoginName, loginName, StringComparison.OrdinalIgnoreCase))
            ?? throw new ServerException("User cannot be found.", "System.ArgumentException", -2146232832);

        public User AddUser(User user) { if (!Contains(user)) AddItem(user); return user; }
        public void Remove(User user) => RemoveItem(user);
        public void RemoveById(int id) => RemoveItem(GetById(id));
    }

    public class GroupCollection : ClientObjectCollection<Group>
    {
        public GroupCollection(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }

        public Group GetById(int id) => this.AsEnumerable().FirstOrDefault(g => g.Id == id)
            ?? throw new ServerException("Group cannot be found.", "System.ArgumentException", -2146232832);

        public Group GetByName(string name) => this.AsEnumerable().FirstOrDefault(g => string.Equals(g.Title, name, StringComparison.OrdinalIgnoreCase))
            ?? throw new ServerException("Group cannot be found.", "System.ArgumentException", -2146232832);

        public Group Add(GroupCreationInformation parameters)
        {
            // The server would assign the id; here it is one above the highest held, or 1, and the
            // login name is the title.
            var group = new Group(Context, null) { Title = parameters.Title, LoginName = parameters.Title, Description = parameters.Description, PrincipalType = Utilities.PrincipalType.SharePointGroup, Id = Count == 0 ? 1 : this.AsEnumerable().Max(g => g.Id) + 1 };
            AddItem(group);
            return group;
        }

        public void Remove(Group group) => RemoveItem(group);
        public void RemoveById(int id) => RemoveItem(GetById(id));
        public void RemoveByLoginName(string loginName) => RemoveItem(this.AsEnumerable().First(g => string.Equals(g.LoginName, loginName, StringComparison.OrdinalIgnoreCase)));
    }

    public class RoleDefinition : ClientObject
    {
        public RoleDefinition(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public RoleType RoleTypeKind { get; set; }
        public BasePermissions BasePermissions { get; set; } = new BasePermissions();
    }

    public class RoleDefinitionCreationInformation
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public BasePermissions BasePermissions { get; set; }
        public int Order { get; set; }
    }

    public class RoleDefinitionCollection : ClientObjectCollection<RoleDefinition>
    {
        public RoleDefinitionCollection(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }

        public RoleDefinition Add(RoleDefinitionCreationInformation parameters)
        {
            var definition = new RoleDefinition(Context, null) { Name = parameters.Name, Description = parameters.Description, BasePermissions = parameters.BasePermissions ?? new BasePermissions(), Id = 1073741924 + Count };
            AddItem(definition);
            return definition;
        }

        public RoleDefinition GetByName(string name) => this.AsEnumerable().First(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public class RoleDefinitionBindingCollection : ClientObjectCollection<RoleDefinition>
    {
        public RoleDefinitionBindingCollection(ClientRuntimeContext context) : base(context, null) { }
        public void Add(RoleDefinition roleDefinition) { if (!Contains(roleDefinition)) AddItem(roleDefinition); }
        public void Remove(RoleDefinition roleDefinition) => RemoveItem(roleDefinition);
    }

    public class RoleAssignment : ClientObject
    {
        internal RoleAssignmentCollection Owner;
        public RoleAssignment(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public int PrincipalId { get; set; }
        public Principal Member { get; set; }
        public RoleDefinitionBindingCollection RoleDefinitionBindings => _bindings ?? (_bindings = new RoleDefinitionBindingCollection(Context));
        private RoleDefinitionBindingCollection _bindings;

        public void ImportRoleDefinitionBindings(RoleDefinitionBindingCollection roleDefinitionBindings)
        {
            RoleDefinitionBindings.Clear();
            foreach (var definition in roleDefinitionBindings) RoleDefinitionBindings.Add(definition);
        }

        public void Update() { }
        /// <summary>
        /// Owner is set only by RoleAssignmentCollection.Add, so an assignment put into a
        /// collection any other way is not removed by this.
        /// </summary>
        public void DeleteObject() => Owner?.RemoveItem(this);
    }

    public class RoleAssignmentCollection : ClientObjectCollection<RoleAssignment>
    {
        public RoleAssignmentCollection(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }

        public RoleAssignment GetByPrincipalId(int principalId) => this.AsEnumerable().FirstOrDefault(a => a.PrincipalId == principalId)
            ?? throw new ServerException("Can not find the principal with id: " + principalId + ".", "System.ArgumentException", -2147024809);

        /// <summary>Binds the definitions to the principal, adding to its assignment when it has one.</summary>
        public RoleAssignment Add(Principal principal, RoleDefinitionBindingCollection roleBindings)
        {
            var assignment = this.AsEnumerable().FirstOrDefault(a => a.PrincipalId == principal.Id);
            if (assignment == null)
            {
                assignment = new RoleAssignment(Context, null) { PrincipalId = principal.Id, Member = principal, Owner = this };
                AddItem(assignment);
            }
            foreach (var definition in roleBindings) assignment.RoleDefinitionBindings.Add(definition);
            return assignment;
        }
    }

    public class Folder : ClientObject
    {
        public Folder(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public string Name { get; set; }
        public string ServerRelativeUrl { get; set; }
        public int ItemCount { get; set; }
        public StorageMetrics StorageMetrics { get; set; }
        public FileCollection Files => _files ?? (_files = new FileCollection(Context, null));
        private FileCollection _files;
        public FolderCollection Folders => _folders ?? (_folders = new FolderCollection(Context, this));
        private FolderCollection _folders;
    }

    public class FolderCollection : ClientObjectCollection<Folder>
    {
        private readonly Folder _parent;
        internal FolderCollection(ClientRuntimeContext context, Folder parent) : base(context, null) { _parent = parent; }

        /// <summary>The subfolder of that name, made when it is not there yet.</summary>
        public Folder Add(string url)
        {
            var folder = this.AsEnumerable().FirstOrDefault(f => string.Equals(f.Name, url, StringComparison.OrdinalIgnoreCase));
            if (folder == null)
            {
                folder = new Folder(Context, null) { Name = url, ServerRelativeUrl = $"{_parent?.ServerRelativeUrl?.TrimEnd('/')}/{url}" };
                AddItem(folder);
            }
            return folder;
        }
    }

    public class File : ClientObject
    {
        public File(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public string Name { get; set; }
        public string ServerRelativeUrl { get; set; }
        public long Length { get; set; }
    }

    public class FileCreationInformation
    {
        public string Url { get; set; }
        public bool Overwrite { get; set; }
        public byte[] Content { get; set; }
        public System.IO.Stream ContentStream { get; set; }
    }

    public class FileCollection : ClientObjectCollection<File>
    {
        public FileCollection(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }

        public File Add(FileCreationInformation parameters)
        {
            var existing = this.AsEnumerable().FirstOrDefault(f => string.Equals(f.Name, parameters.Url, StringComparison.OrdinalIgnoreCase));
            if (existing != null && !parameters.Overwrite)
                throw new ServerException($"A file with the name {parameters.Url} already exists.", "Microsoft.SharePoint.SPFileExistsException", -2130575257);
            if (existing != null) RemoveItem(existing);
            // Only the length is kept, taken from Content or else ContentStream; the bytes are
            // dropped and the new file has no ServerRelativeUrl, unlike the library, which uploads
            // the content.
            long length = parameters.Content?.LongLength ?? parameters.ContentStream?.Length ?? 0;
            var file = new File(Context, null) { Name = parameters.Url, Length = length };
            AddItem(file);
            return file;
        }
    }

    public class Field : ClientObject
    {
        public Field(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public string InternalName { get; set; }
        public string Title { get; set; }
    }

    public class FieldCollection : ClientObjectCollection<Field>
    {
        public FieldCollection(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
    }

    public class FieldLookupValue
    {
        public int LookupId { get; set; }
        public string LookupValue { get; set; }
    }

    public class FieldUserValue : FieldLookupValue
    {
        public string Email { get; set; }
        public static FieldUserValue FromUser(string userName) => new FieldUserValue { LookupId = -1, LookupValue = userName };
    }

    public class FieldUrlValue
    {
        public string Url { get; set; }
        public string Description { get; set; }
    }

    public class List : SecurableObject
    {
        public List(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public Guid Id { get; set; }
        public string Title { get; set; }
        /// <summary>The server-relative URL of the web that holds the list.</summary>
        public string ParentWebUrl { get; set; }
        public int BaseTemplate { get; set; }
        public BaseType BaseType { get; set; }
        public bool Hidden { get; set; }
        public DateTime Created { get; set; }
        public DateTime LastItemModifiedDate { get; set; }
        public int ItemCount { get; set; }
        public bool OnQuickLaunch { get; set; }
        public bool EnableVersioning { get; set; }
        public bool EnableMinorVersions { get; set; }
        public bool EnableModeration { get; set; }
        public bool ForceCheckout { get; set; }
        public DraftVisibilityType DraftVersionVisibility { get; set; }
        public Folder RootFolder => _rootFolder ?? (_rootFolder = new Folder(Context, null));
        private Folder _rootFolder;
        public FieldCollection Fields => _fields ?? (_fields = new FieldCollection(Context, null));
        private FieldCollection _fields;
        /// <summary>The items the list holds.</summary>
        public ListItemCollection Items => _items ?? (_items = new ListItemCollection(Context, null));
        private ListItemCollection _items;

        public void Update() { }

        public ListItem GetItemById(int id) => Items.AsEnumerable().FirstOrDefault(i => i.Id == id)
            ?? throw new ServerException("Item does not exist. It may have been deleted by another user.", "System.ArgumentException", -2147024809);

        public ListItem GetItemByUniqueId(Guid uniqueId) => Items.AsEnumerable().FirstOrDefault(i => i.UniqueId == uniqueId)
            ?? throw new ServerException("Item does not exist. It may have been deleted by another user.", "System.ArgumentException", -2147024809);

        /// <summary>The held items, in pages of the query's RowLimit when it names one; the page's
        /// position says where the next page starts.</summary>
        public ListItemCollection GetItems(CamlQuery query)
        {
            // The folder filter is a prefix test on each item's FileDirRef value; the rest of the
            // CAML, such as Where, OrderBy and Scope, is ignored, so the library's filtering does
            // not happen here.
            var all = Items.AsEnumerable()
                .Where(i => string.IsNullOrEmpty(query?.FolderServerRelativeUrl) || (i["FileDirRef"] as string ?? "").StartsWith(query.FolderServerRelativeUrl, StringComparison.OrdinalIgnoreCase))
                .ToList();
            // PagingInfo here is the decimal count of items to skip, not the library's position
            // string. With 250 items and RowLimit 100, pages start at 0, 100 and 200; the last
            // holds 50 and gets no position.
            int start = int.TryParse(query?.ListItemCollectionPosition?.PagingInfo, out var s) ? s : 0;
            int rowLimit = CamlQuery.RowLimitOf(query?.ViewXml);
            var page = new ListItemCollection(Context, null);
            foreach (var item in all.Skip(start).Take(rowLimit > 0 ? rowLimit : int.MaxValue)) page.AddItem(item);
            if (rowLimit > 0 && start + rowLimit < all.Count)
                page.ListItemCollectionPosition = new ListItemCollectionPosition { PagingInfo = (start + rowLimit).ToString() };
            return page;
        }
    }

    public class ListCollection : ClientObjectCollection<List>
    {
        public ListCollection(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }

        public List GetById(Guid id) => this.AsEnumerable().FirstOrDefault(l => l.Id == id)
            ?? throw new ServerException("List does not exist.", "System.ArgumentException", -2147024809);
    }

    public class ListItem : SecurableObject
    {
        public ListItem(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public int Id { get; set; }
        public Guid UniqueId { get; set; }
        public string DisplayName { get; set; }
        public FileSystemObjectType FileSystemObjectType { get; set; }
        public Folder Folder { get; set; }
        public File File { get; set; }
        public Dictionary<string, object> FieldValues { get; } = new Dictionary<string, object>();
        public void Update() { }
        public object this[string fieldName] { get => FieldValues.TryGetValue(fieldName, out var v) ? v : null; set => FieldValues[fieldName] = value; }
    }

    public class ListItemCollection : ClientObjectCollection<ListItem>
    {
        public ListItemCollection(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public ListItemCollectionPosition ListItemCollectionPosition { get; set; }
    }

    public class ListItemCollectionPosition : ClientValueObject
    {
        public string PagingInfo { get; set; }
    }

    public class CamlQuery : ClientValueObject
    {
        public string ViewXml { get; set; }
        public string FolderServerRelativeUrl { get; set; }
        public ListItemCollectionPosition ListItemCollectionPosition { get; set; }
        public bool DatesInUtc { get; set; }

        public static CamlQuery CreateAllItemsQuery() => new CamlQuery { ViewXml = "<View Scope=\"RecursiveAll\">\r\n    <Query>\r\n    </Query>\r\n</View>" };

        internal static int RowLimitOf(string viewXml)
        {
            var match = System.Text.RegularExpressions.Regex.Match(viewXml ?? "", @"<RowLimit[^>]*>\s*(\d+)\s*</RowLimit>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            return match.Success ? int.Parse(match.Groups[1].Value) : 0;
        }
    }

    public class ContentType : ClientObject
    {
        public ContentType(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public ContentTypeId Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Group { get; set; }
        public ContentType Parent { get; set; }
    }

    public class ContentTypeId : ClientValueObject
    {
        public string StringValue { get; set; }
        public override string ToString() => StringValue;
    }

    public class StorageMetrics : ClientObject
    {
        public StorageMetrics(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public long TotalSize { get; set; }
        public DateTime LastModified { get; set; }
        public long TotalFileCount { get; set; }
    }

    /// <summary>Runs what follows StartTry; a failure there is taken by StartCatch.</summary>
    public class ExceptionHandlingScope
    {
        public ExceptionHandlingScope(ClientRuntimeContext context) { }
        public bool HasException { get; set; }
        public string ErrorMessage { get; set; }
        public int ServerErrorCode { get; set; }
        public string ServerErrorTypeName { get; set; }
        /// <summary>
        /// Each scope is a disposable that does nothing, and nothing here sets HasException or the
        /// error fields; they keep what was assigned, where the library fills them from the server
        /// when a call in the try block fails.
        /// </summary>
        public IDisposable StartScope() => new Scope();
        public IDisposable StartTry() => new Scope();
        public IDisposable StartCatch() => new Scope();
        public IDisposable StartFinally() => new Scope();
        private class Scope : IDisposable { public void Dispose() { } }
    }

    /// <summary>A property bag: the values it holds, by name.</summary>
    public class PropertyValues : ClientObject
    {
        public PropertyValues(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public Dictionary<string, object> FieldValues { get; } = new Dictionary<string, object>();
        public object this[string fieldName] { get => FieldValues.TryGetValue(fieldName, out var v) ? v : null; set => FieldValues[fieldName] = value; }
    }

    public class ObjectSharingInformation : ClientObject
    {
        public ObjectSharingInformation(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public Guid ListId { get; set; }
        public int ItemId { get; set; }
        public List<SharingLinkInfo> SharingLinks { get; } = new List<SharingLinkInfo>();

        /// <summary>
        /// Always gives an empty SharingLinks list and ignores every flag; the library returns the
        /// item's sharing details from the server.
        /// </summary>
        public static ObjectSharingInformation GetListItemSharingInformation(ClientRuntimeContext context, Guid listID, int itemID,
            bool excludeCurrentUser, bool excludeSiteAdmin, bool excludeSecurityGroups, bool retrieveAnonymousLinks,
            bool retrieveUserInfoDetails, bool checkForAccessRequests)
            => new ObjectSharingInformation(context, null) { ListId = listID, ItemId = itemID };
    }

    public enum SharingLinkKind { Uninitialized = 0, Direct = 1, OrganizationView = 2, OrganizationEdit = 3, AnonymousView = 4, AnonymousEdit = 5, Flexible = 6 }

    public class SharingLinkInfo : ClientValueObject
    {
        public SharingLinkKind LinkKind { get; set; }
        public string Created { get; set; }
        public string Expiration { get; set; }
        public string Url { get; set; }
        public Guid ShareId { get; set; }
        public bool RequiresPassword { get; set; }
    }
}
