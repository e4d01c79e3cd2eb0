/*
 * Abstract base for a list item in the security model. Subclasses supply the raw values: ID, URL,
 * type, owners, dates, parent list and children. This class builds the item's identity,
 * parent-object ID, URLs, site collection and principal lookups from those values and from
 * ParentList. The parent-object ID is worked out from the server-relative URL once per instance
 * and then reused.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.SPO.Enums;
using MivaVex.SecurityManager.SPO.Utils;
using User = Microsoft.SharePoint.Client.User;


namespace MivaVex.SecurityManager.SPO.Model
{
    public abstract class ClientListItem : ClientSecurableObject
    {
        #region Private fields
        /// <summary>
        /// Holds ParentObjectID once it is computed; null means it has not been worked out yet.
        /// </summary>
        private Guid? _parentObjectId = null;

        #endregion

        #region Class methods and Properties

        #region Item properties

        public abstract SharePointObjectTypeEnum ObjectType { get; }

        public override ClientObjectIdentity ObjectIdentity
        {
            get
            {
                // Starts from the parent list's identity and adds the item ID, the type and the
                // unique ID as a string.
                ClientObjectIdentity item = ParentList.ObjectIdentity;
                item.ListItemId = ItemId;
                item.ObjectType = ObjectType;
                item.ListItemSpId = ID.ToString();
                return item;
            }
        }

        /// <summary>
        /// ID of parent Object
        /// </summary>
        public Guid ParentObjectID
        {
            get
            {
                // Later reads return the stored value, so the result is fixed after the first
                // read.
                if (_parentObjectId.HasValue) return _parentObjectId.Value;

                string listRootFolderUrl = ParentList.Url; 
                string url = Url;
                int pos = url.LastIndexOf('/');
                string url1 = url.Substring(0, pos);


                if (url1==listRootFolderUrl)
                {
                    _parentObjectId = ParentList.ID;
                    return _parentObjectId.Value;
                }
              
                //new optimized way of ParentID generation
                Guid? ParentFolderID = ParentList.SearchFoldersCache(url1);
                if (ParentFolderID != null)
                {
                    _parentObjectId = ParentFolderID.Value;
                    return _parentObjectId.Value;
                }
                else
                {
                    _parentObjectId = ParentList.ID;
                    return ParentList.ID;
                }

            }
        }

        public override ClientSite SiteCollection
        {
            get { return ParentList.SiteCollection; }
        }

        public override ClientPrincipal ResolvePrincipal(int principalSpID, PrincipalTypeEnum principalType)
        {
            // Principals are resolved against the parent list's web.
            return ParentList.ParentWeb.ResolvePrincipal(principalSpID, principalType);
        }

        public abstract int ItemId { get; }

        public abstract ClientList ParentList { get; }
        #endregion

        #region ItemUrls

        /// <summary>
        /// Gets the absolute URL of the list item. Read-only
        /// </summary>
        /// <param name="list"></param>
        /// <param name="encodedAbsUrl"></param>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public static string GetItemAbsoluteUrl(ClientList list, string encodedAbsUrl, int itemId)
        {
            // Templates 101 and 700 use the encoded absolute URL as it is. Template 119 uses the
            // Forms display form, and every other template uses the list's display form. A list at
            // base X with template 119 and item 7 gives X/Forms/DispForm.aspx?ID=7.
            if (list.BaseTemplate == 101 || list.BaseTemplate == 700)
            {
                return encodedAbsUrl;
            }
            if (list.BaseTemplate == 119)
            {
                return list.AbsoluteUrl + "/Forms/DispForm.aspx?ID=" + itemId;
            }
            return list.AbsoluteUrl + "/DispForm.aspx?ID=" + itemId;
        }

        public abstract string Url { get; }

        public override string ViewUrl
        {
            get
            {
                 // Only files in template-101 lists get the Forms display form; folders there, and
                 // items in other lists, fall through to AbsoluteUrl.
                 if (ParentList.BaseTemplate == 101 && ObjectType==SharePointObjectTypeEnum.FileOrDocument)
                 {
                    return ParentList.AbsoluteUrl + "/Forms/DispForm.aspx?ID=" + ItemId;
                 }
                 return AbsoluteUrl;
            }
        }

        #endregion

        /// <summary>
        /// Gets the date and time of the last modification to the list item.
        /// </summary>
        public abstract DateTime LastUpdated { get; }

        /// <summary>
        /// Returns when list item was created.
        /// </summary>
        public abstract DateTime CreatedOn { get; }

        public abstract string CreatedByLogonName { get;}

        public abstract ClientUser CreatedBy { get;}

        public abstract string CreatedByDisplayName { get; }

        public abstract string ModifiedByDisplayName { get; }

        public abstract string ModifiedByLogonName { get; }

        public abstract ClientUser ModifiedBy { get; }

        public abstract string CheckedOutByDisplayName { get; }

        #region Child items
        public abstract IEnumerable<ClientListItem> SubItems { get; }
        #endregion
        #endregion


        /// <summary>
        /// Intentionally empty: items hold no resources, so disposing one releases nothing.
        /// </summary>
        public override void Dispose()
        {
            //This will add dispose to all child classes, since they inherits
            //No need to cache pure items
        }
    }
}
