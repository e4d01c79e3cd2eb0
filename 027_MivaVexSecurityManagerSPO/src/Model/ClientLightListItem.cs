/*
 * Gives a read-only list item backed by item data that was already deserialized, so id, title,
 * dates, URLs, object type and unique role assignments are answered from memory without extra
 * per-item loads. Every write operation, the per-user permission check, principal resolution,
 * sub-items and the creator, modifier and checkout-user members throw NotSupportedException. Web,
 * list and context are taken from the parent ClientList and the constructor.
 */
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.SPO.Enums;
using MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.SPO.Model
{
    internal class ClientLightListItem : ClientListItem
    {
        private readonly ClientList _list;
        private readonly IDeserializedListItem _item;
        private readonly ClientContext _context;

        public ClientLightListItem(ClientList list, IDeserializedListItem item, ClientContext context)
        {
            _list = list;
            _item = item;
            _context = context;
        }

        public override Guid ID => _item.UniqueId;

        public override bool HasUniqueRoleAssignments => _item.HasUniqueRoleAssignments;

        public override bool DoesUserHavePermissions(ClientUser user, BasePermissionsEnum permissions)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Picks a display name in order: the file name for document libraries, then the item
        /// Title, then the file name in any list, and finally Field_TabName when the file name is
        /// empty. For example, a list item with no Title, no file name and a tab name "Home" gives
        /// "Home"; if all are empty the result is the empty or null file name.
        /// </summary>
        public override string Title
        {
            get
            {
                if (ParentList.BaseType == BaseTypeEnum.DocumentLibrary && !String.IsNullOrEmpty(_item.FileLeafRef))
                { return _item.FileLeafRef; }

                if (!String.IsNullOrEmpty(_item.Title))
                { return _item.Title; }

                //Fallback to get a value
                var valueReturn = _item.FileLeafRef;
                if (String.IsNullOrEmpty(valueReturn) && !String.IsNullOrEmpty(_item.Field_TabName))
                {
                    valueReturn = _item.Field_TabName;
                }

                return valueReturn;
            }
        }

        /// <summary>
        /// Items that inherit permissions return an empty list rather than their parent's
        /// assignments. Unique assignments are built from the deserialized data with the site
        /// collection's client object cache.
        /// </summary>
        public override IEnumerable<SPDocKitRoleAssignment> RoleAssignments
        {
            get
            {
                if (HasUniqueRoleAssignments)
                {
                    return getSPDocKitRoleAssignments(_item.RoleAssignments, _context, CurrentWeb.SiteCollection.GetClientObjectCache());
                }
                return new List<SPDocKitRoleAssignment>();
            }
        }

        public override void RemoveRoleAssignmentsById(ClientPrincipal principal)
        {
            throw new NotSupportedException();
        }

        public override void RemoveRoleAssignmentsFromCurrentScopeOnly(ClientPrincipal principal)
        {
            throw new NotSupportedException();
        }

        public override void AddRoleAssignment(SPDocKitRoleAssignment roleAssignment)
        {
            throw new NotSupportedException();
        }

        public override void AddRoleAssignment(ClientPrincipal principal, List<SPDocKitRoleDefinition> roles)
        {
            throw new NotSupportedException();
        }

        public override void RemoveRoleDefinitionFromRoleAssigment(SPDocKitRoleDefinition roleDefinition, SPDocKitRoleAssignment roleAssignment, ClientPrincipal principal)
        {
            throw new NotSupportedException();
        }

        public override ClientPrincipal ResolvePrincipal(int principalSpID, PrincipalTypeEnum principalType)
        {
            throw new NotSupportedException();
        }

        public override ClientWeb CurrentWeb => _list.ParentWeb;

        public override void BreakRoleInheritance(bool copyRoleDefinitions)
        {
            throw new NotSupportedException();
        }

        public override void RestoreRoleInheritance()
        {
            throw new NotSupportedException();
        }

        public override int ItemId => _item.ID;

        public override ClientList ParentList => _list;

        public override DateTime LastUpdated => _item.Modified;

        public override DateTime CreatedOn => _item.Created;

        public override string CreatedByLogonName => throw new NotSupportedException();

        public override ClientUser CreatedBy => throw new NotSupportedException();

        public override string CreatedByDisplayName => throw new NotSupportedException();

        public override string ModifiedByDisplayName => throw new NotSupportedException();

        public override string ModifiedByLogonName => throw new NotSupportedException();

        public override ClientUser ModifiedBy => throw new NotSupportedException();

        /// <summary>
        /// A FileSystemObjectType of 1 is reported as a folder; any other value, including ones for
        /// files, is reported as a plain list item.
        /// </summary>
        public override SharePointObjectTypeEnum ObjectType
        {
            get
            {
                if (this._item.FileSystemObjectType == 1)
                {
                    return SharePointObjectTypeEnum.SPListFolder;
                }
                return SharePointObjectTypeEnum.SPListItem;
            }
        }

        public override string Url => _item.FileRef;

        public override string AbsoluteUrl
        {
            get
            {
               // Built from the parent list, the item's encoded absolute URL and its integer item
               // id, while Url gives the server-relative FileRef.
               return GetItemAbsoluteUrl(ParentList, _item.EncodedAbsUrl, this.ItemId);
            }
        }

        public override string CheckedOutByDisplayName => throw new NotSupportedException();

        public override IEnumerable<ClientListItem> SubItems => throw new NotSupportedException();

        /// <summary>
        /// Exposes the context passed in at construction, since this class keeps no other link to
        /// the server.
        /// </summary>
        public ClientContext Context => _context;
    }
}
