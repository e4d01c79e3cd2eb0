// Stand-in for the SharePoint client object model's objects (Microsoft.SharePoint.Client: Site, Web,
// List, ListItem, security principals and role objects), which no registry here serves. The README
// names it. Each object holds the values set on it; there is no server behind it.
using System;
using System.Collections.Generic;

namespace Microsoft.SharePoint.Client
{
    public class SecurableObject : ClientObject
    {
        public SecurableObject(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public bool HasUniqueRoleAssignments { get; set; }
        public RoleAssignmentCollection RoleAssignments => _roleAssignments ?? (_roleAssignments = new RoleAssignmentCollection(Context, null));
        private RoleAssignmentCollection _roleAssignments;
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

    /// <summary>A set of permission kinds, held as the two 32-bit halves SharePoint uses.</summary>
    public class BasePermissions : ClientValueObject
    {
        private ulong _mask;

        public void Set(PermissionKind perm)
        {
            if (perm == PermissionKind.FullMask) _mask = ulong.MaxValue;
            else if (perm == PermissionKind.EmptyMask) _mask = 0;
            else _mask |= 1UL << ((int)perm - 1);
        }

        public void Clear(PermissionKind perm)
        {
            if (perm == PermissionKind.FullMask || perm == PermissionKind.EmptyMask) _mask = 0;
            else _mask &= ~(1UL << ((int)perm - 1));
        }

        public bool Has(PermissionKind perm)
        {
            if (perm == PermissionKind.EmptyMask) return true;
            if (perm == PermissionKind.FullMask) return _mask == ulong.MaxValue;
            return (_mask & (1UL << ((int)perm - 1))) != 0;
        }

        public uint High => (uint)(_mask >> 32);
        public uint Low => (uint)_mask;
    }

    public class Site : ClientObject
    {
        public Site(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public Guid Id { get; set; }
        public string Url { get; set; }
    }

    public class Web : SecurableObject
    {
        public Web(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public Guid Id { get; set; }
        public string Url { get; set; }
        public string Title { get; set; }
        public PropertyValues AllProperties => _allProperties ?? (_allProperties = new PropertyValues(Context, null));
        private PropertyValues _allProperties;
        public void Update() { }
        public UserCollection SiteUsers => _siteUsers ?? (_siteUsers = new UserCollection(Context, null));
        private UserCollection _siteUsers;
    }

    public class Principal : ClientObject
    {
        public Principal(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public int Id { get; set; }
        public string LoginName { get; set; }
        public string Title { get; set; }
        public Utilities.PrincipalType PrincipalType { get; set; }
        public bool IsHiddenInUI { get; set; }
    }

    public class User : Principal
    {
        public User(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public string Email { get; set; }
        public bool IsSiteAdmin { get; set; }
    }

    public class Group : Principal
    {
        public Group(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
    }

    public class UserCollection : ClientObjectCollection<User>
    {
        public UserCollection(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
    }

    public class GroupCollection : ClientObjectCollection<Group>
    {
        public GroupCollection(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
    }

    public class RoleDefinition : ClientObject
    {
        public RoleDefinition(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class RoleDefinitionCollection : ClientObjectCollection<RoleDefinition>
    {
        public RoleDefinitionCollection(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
    }

    public class RoleDefinitionBindingCollection : ClientObjectCollection<RoleDefinition>
    {
        public RoleDefinitionBindingCollection(ClientRuntimeContext context) : base(context, null) { }
    }

    public class RoleAssignment : ClientObject
    {
        public RoleAssignment(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public int PrincipalId { get; set; }
        public Principal Member { get; set; }
        public RoleDefinitionBindingCollection RoleDefinitionBindings => _bindings ?? (_bindings = new RoleDefinitionBindingCollection(Context));
        private RoleDefinitionBindingCollection _bindings;
    }

    public class RoleAssignmentCollection : ClientObjectCollection<RoleAssignment>
    {
        public RoleAssignmentCollection(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
    }

    public class List : SecurableObject
    {
        public List(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public Guid Id { get; set; }
        public string Title { get; set; }
    }

    public class ListCollection : ClientObjectCollection<List>
    {
        public ListCollection(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
    }

    public class ListItem : SecurableObject
    {
        public ListItem(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public int Id { get; set; }
        public object this[string fieldName] { get => GetValue<object>(fieldName); set => SetValue(fieldName, value); }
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
    }

    public class ContentType : ClientObject
    {
        public ContentType(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public string Name { get; set; }
    }

    public class StorageMetrics : ClientObject
    {
        public StorageMetrics(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath) { }
        public long TotalSize { get; set; }
        public DateTime LastModified { get; set; }
        public long TotalFileCount { get; set; }
    }

    /// <summary>Sharing of one item: the links it holds. Without a server an item has none
    /// until links are added.</summary>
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
