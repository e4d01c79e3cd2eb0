/*
 * Wraps a CSOM ListItem so the rest of the security model can read its fields, owners, URLs, size
 * and permissions, and can change its permissions. Field reads go through the item indexer, so
 * those fields must already be loaded into the ListItem. The owner, size and count getters and
 * every permission change run their own ExecuteQueryCustomMivaVex round trip on the shared
 * ClientContext. The ClientList supplies the parent web, the site collection and the root-web role
 * definitions, and ClientListItemSubfolderLoader supplies the children, loaded once per instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.SPO.Enums;
using MivaVex.SecurityManager.SPO.Utils;
using User = Microsoft.SharePoint.Client.User;

namespace MivaVex.SecurityManager.SPO.Model
{
    public partial class ClientCSOMListItem :ClientListItem
    {
        #region Private fields
        /// <summary>
        /// The loaded CSOM item that every getter reads and every permission call changes; callers
        /// can get it back through SPListItem.
        /// </summary>
        private readonly ListItem _item;
        private readonly ClientList _list;
        /// <summary>
        /// Context for every query this instance runs. It is passed in rather than created, so the
        /// caller owns its lifetime.
        /// </summary>
        private readonly ClientContext _context;
        /// <summary>
        /// Stays null until SubItems is first read, then holds the one loaded level of children for
        /// the rest of this instance's life.
        /// </summary>
        private IEnumerable<ClientListItem> _subItems = null;
        #endregion

        #region Constructor.
        public ClientCSOMListItem(ClientList list,  ListItem item, ClientContext context)
        {
            //Don't instantiate entire list due to bad performance -> instantiate new one if needed, but still take care about closing session at dispose of Site collection 
            _list = list;
            _item = item;
            _context = context;
        }
        #endregion


        #region Class methods and Properties

        #region Item properties

        public override int ItemId
        {
            get { return _item.Id; }
        }

        public override string Title
        {
            get
            {
                // In document libraries the file name wins over DisplayName. Elsewhere DisplayName
                // is tried first and FileLeafRef is the last resort, which can be null when that
                // field is empty or absent.
                if (ParentList.BaseType==BaseTypeEnum.DocumentLibrary && !string.IsNullOrEmpty(_item["FileLeafRef"] as string))
                {
                    return _item["FileLeafRef"] as string;
                }
                if (!string.IsNullOrEmpty(_item.DisplayName))
                {
                    return _item.DisplayName;
                }
                return _item["FileLeafRef"] as string;
            }
        }

        /// <summary>
        /// Gets the list that contains the item.
        /// </summary>
        public override ClientList ParentList
        {
            get
            {
                return _list;
            }
        }

        /// <summary>
        /// Gets the Web that contains the item
        /// </summary>
        public override ClientWeb CurrentWeb { get { return _list.ParentWeb; } }

        public override Guid ID
        {
            // Unboxes the UniqueId field, so the field must be loaded and hold a Guid, or the cast
            // throws.
            get { return (Guid) _item["UniqueId"]; }
        }
        #endregion

        /// <summary>
        /// Determines whether the item inherits permissions from its parent.
        /// </summary>
        public override bool HasUniqueRoleAssignments
        {
            get { return _item.HasUniqueRoleAssignments; }
        }

        public override IEnumerable<SPDocKitRoleAssignment> RoleAssignments
        {
            get
            {
                // Under the LoadProcess profile, an item that inherits permissions returns an
                // empty list without any server call. Under any other profile the assignments are
                // always fetched, even when they are inherited.
                if (SharePointClientProfileScope.LoadProfile==ClientLoadProfileEnum.LoadProcess && !HasUniqueRoleAssignments)  //no need to call CSOM (all scopes have inherited role assignments)
                {
                    return new List<SPDocKitRoleAssignment>();
                }
                // The site collection's object cache lets principals and role definitions be
                // resolved without one query per assignment.
                return BaseClientObject.getSPDocKitRoleAssignments(_item.RoleAssignments, _context, (IClientObjectCache)CurrentWeb.SiteCollection.GetClientObjectCache());
            }
        }

        public override DateTime LastUpdated
        {
            get { return (DateTime)_item["Modified"]; }
        }

        public override DateTime CreatedOn
        {
            get { return (DateTime)_item["Created"]; }
        }

        public override string CreatedByLogonName
        {
            // Returns the lookup text of the Author field with no server call, unlike CreatedBy.
            get { return ((FieldUserValue)_item["Author"]).LookupValue; }
        }

        public override ClientUser CreatedBy
        {
            get
            {
                FieldUserValue createdByField = (FieldUserValue)_item["Author"];
                // The user lookup plus ExecuteQuery costs one server round trip on every read of
                // this property.
                User spUser = _context.Web.SiteUsers.GetById(createdByField.LookupId);
                _context.Load(spUser);
                _context.ExecuteQueryCustomMivaVex();
                return new ClientUser(spUser,_context);
            }
        }

        public override string ModifiedByLogonName
        {
            get { return ((FieldUserValue)_item["Editor"]).LookupValue; }
        }

        public override ClientUser ModifiedBy
        {
            get 
            {
                FieldUserValue modifiedByField = (FieldUserValue)_item["Editor"];
                // Same per-read lookup and round trip as CreatedBy, driven by the Editor field's
                // LookupId.
                User spUser = _context.Web.SiteUsers.GetById(modifiedByField.LookupId);
                _context.Load(spUser);
                _context.ExecuteQueryCustomMivaVex();
                return new ClientUser(spUser,_context);
            }
        }


        public override SharePointObjectTypeEnum ObjectType
        {
            get {
                // Any file-system type other than Folder, including plain list items, is reported
                // as FileOrDocument.
                if (_item.FileSystemObjectType == FileSystemObjectType.Folder)
                {
                    return SharePointObjectTypeEnum.Folder;
                }
                else
                {
                    return SharePointObjectTypeEnum.FileOrDocument;
                }
            }
        }

        #region Urls
        public override string Url
        {
            get { return _item["FileRef"] as string; }
        }

        public override string AbsoluteUrl
        {
            // Passes both the encoded absolute URL and the item ID; the list template decides
            // which one is used, see GetItemAbsoluteUrl.
            get { return GetItemAbsoluteUrl(ParentList, _item["EncodedAbsUrl"] as string, ItemId); }
        }

        #endregion
        #endregion


        #region Class methods
        public override void RemoveRoleAssignmentsById(ClientPrincipal principal)
        {
            // Deletes the principal's whole assignment on this item, with every binding at once,
            // and commits immediately.
            _item.RoleAssignments.GetByPrincipalId(principal.ID).DeleteObject();
            _context.ExecuteQueryCustomMivaVex();
        }

        public override void RemoveRoleAssignmentsFromCurrentScopeOnly(ClientPrincipal principal)
        {
            // Unlike RemoveRoleAssignmentsById, this keeps the assignment and strips only its
            // non-Guest bindings, using two round trips.
            RoleAssignment roleAssignment = _item.RoleAssignments.GetByPrincipalId(principal.ID);
            //we can't just simply remove role definition - because we could remove permissions that are inherited from higher scopes
            //so first get all role definitions we can't remove because there are inherited - inheritedRoleDefinitions
            var roleDefinitions = _context.LoadQuery(roleAssignment.RoleDefinitionBindings);
            // The LoadQuery result stays empty until this query runs, so the bindings must be
            // fetched before the loop can inspect them.
            _context.ExecuteQueryCustomMivaVex();
            foreach (RoleDefinition roleDefinition in roleDefinitions)
            {
                // Guest bindings stay and every other binding is removed. For an assignment
                // holding Guest and Contribute, only Contribute is dropped.
                if (roleDefinition.RoleTypeKind!=RoleType.Guest)
                {
                    roleAssignment.RoleDefinitionBindings.Remove(roleDefinition);
                }

            }
            // The removals are only staged until Update is queued and the query below sends it.
            roleAssignment.Update();
            _context.ExecuteQueryCustomMivaVex();

        }

        public override void AddRoleAssignment(ClientPrincipal principal, List<SPDocKitRoleDefinition> roles)
        {
            //We need to use all role defs from RootWeb, because there could be additional web scope defined custom roles with same name, but with other role def ID
            //And we should not break role assignment with role def from Root web in that case here
            var rolesAll = SiteCollection.RootWeb.RoleDefinitions.Where(x => roles.Any(y=>y.ID==x.ID)).ToList();
            BaseClientObject.AddRoleAssignment(_item, _context,principal, rolesAll);
        }

        public override void BreakRoleInheritance(bool copyRoleDefinitions)
        {
            // The false argument keeps the unique permissions of child scopes. copyRoleDefinitions
            // decides whether the currently inherited assignments are copied onto the item.
            _item.BreakRoleInheritance(copyRoleDefinitions,false);
            _context.ExecuteQueryCustomMivaVex();
        }

        public override void RestoreRoleInheritance()
        {
            // Discards the item's unique assignments so it inherits from its parent again, and
            // commits at once.
            _item.ResetRoleInheritance();
            _context.ExecuteQueryCustomMivaVex();
        }
        #endregion

        public override void RemoveRoleDefinitionFromRoleAssigment(SPDocKitRoleDefinition roleDefinition, SPDocKitRoleAssignment roleAssignment,
             ClientPrincipal principal)
        {
            // Delegates to the shared helper and hands it the raw CSOM item.
            BaseClientObject.RemoveRoleDefinitionFromRoleAssigment(_item,roleDefinition,roleAssignment,principal);
        }

        #region Child items
        public override IEnumerable<ClientListItem> SubItems
        {
            get
            {
                // The first read loads the children. Later reads return the same collection, even
                // if the server content has changed since.
                if (_subItems == null)
                {
                    _subItems = loadSubItemsNonRecursive();
                }
                return _subItems;
            }
        }
        /// <summary>
        /// Not a recurvise method!
        /// </summary>
        /// <returns></returns>
        private List<ClientListItem> loadSubItemsNonRecursive()
        {
           // Loads one level only; grandchildren come from each child's own SubItems.
           return new ClientListItemSubfolderLoader(_context,_list, this).LoadItemsNonRecursive();
        }

        #endregion

        public ListItem SPListItem
        {
            get { return _item; }
        }

        #region StorageMetric

        public long TotalSize
        { 
            get
            {
                try
                {
                    // Folders report their storage total and files their byte length. Any
                    // exception, including a failed query, yields 0.
                    if (ObjectType == SharePointObjectTypeEnum.Folder)
                    {
                        // Loads the Folder object when it, or its StorageMetrics, is not loaded yet.
                        if (!_item.IsObjectPropertyInstantiated("Folder") || !_item.Folder.IsObjectPropertyInstantiated("StorageMetrics"))
                        {
                            // ItemCount is loaded in the same round trip, so a later ItemCount
                            // read, which only checks that Folder is instantiated, needs no
                            // further query.
                            _context.Load(_item.Folder, folder => folder.StorageMetrics,folder=>folder.ItemCount);
                            _context.ExecuteQueryCustomMivaVex();
                        }
                        return _item.Folder.StorageMetrics.TotalSize;
                    }
                    else
                    {
                        // Files skip the query when Length is already loaded.
                        if (!_item.File.IsObjectPropertyInstantiated("Length"))
                        {
                            _context.Load(_item.File, file => file.Length);
                            _context.ExecuteQueryCustomMivaVex();
                        }
                        return _item.File.Length;
                    }
                }
                catch (Exception ex)
                {
                    return 0;
                }

            }
        }

        public int ItemCount
        {
            get
            {
                try
                {
                    // Non-folders always report 0, and any exception also yields 0.
                    if (ObjectType == SharePointObjectTypeEnum.Folder)
                    {
                        // Loads only ItemCount when the item's Folder property is not instantiated
                        // yet. After TotalSize has run on a folder, this branch is skipped.
                        if (!_item.IsObjectPropertyInstantiated("Folder"))
                        {
                            _context.Load(_item.Folder, folder => folder.ItemCount);
                            _context.ExecuteQueryCustomMivaVex();
                        }
                        return _item.Folder.ItemCount;
                    }

                    return 0;
                }
                catch { return 0; }
            }
        }

        #endregion


    }

}
