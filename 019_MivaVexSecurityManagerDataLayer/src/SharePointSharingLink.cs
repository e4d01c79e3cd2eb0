/*
 * Entity for a sharing link on a SharePoint object within a connected site. It holds the link URL,
 * optional creation and expiry times, a kind code, an optional associated SharePoint group id and
 * whether a password is required.
 */
using System;

namespace MivaVex.SecurityManager.DataLayer
{
    public class SharePointSharingLink
    {
        public int ConnectedSiteID { get; set; }
        public int SharePointObjectID { get; set; }
        public string LinkUrl { get; set; }
        public Nullable<System.DateTime> CreatedOn { get; set; }
        public Nullable<System.DateTime> ExpiresOn { get; set; }
        public int SharingLinkKindID { get; set; }
        public Nullable<int> AssociatedSharePointGroupID { get; set; }
        public bool RequiresPassword { get; set; }
    
        public virtual ConnectedSiteCollection ConnectedSiteCollection { get; set; }
        public virtual Principal Principal { get; set; }
        public virtual SharePointSiteObject SharePointSiteObject { get; set; }
    }
}
