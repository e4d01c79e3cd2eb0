/*
 * Entity for an object in a connected SharePoint site, typed by SPObjectTypeID and identified in
 * SharePoint by SPGuid. It is arranged in a hierarchy through the nullable ParentID. It carries
 * role assignments, sharing links and alert links, plus flags for unique role assignments, root
 * web and deletion.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.DataLayer
{
    public class SharePointSiteObject
    {
        /// <summary>
        /// All four collections start empty so related rows can be added before the object is
        /// saved.
        /// </summary>
        public SharePointSiteObject()
        {
            this.SharePointSiteRoleAssignments = new HashSet<SharePointSiteRoleAssignment>();
            this.ConnectedSiteCollections = new HashSet<ConnectedSiteCollection>();
            this.SharePointSharingLinks = new HashSet<SharePointSharingLink>();
            this.SpObjectAlertInstance = new HashSet<SpObjectAlertInstance>();
        }

        public int ID { get; set; }
        public int TenantID { get; set; }
        public string Name { get; set; }
        public int SPObjectTypeID { get; set; }
        public System.Guid SPGuid { get; set; }
        public Nullable<int> ParentID { get; set; }
        /// <summary>
        /// Both ids are nullable, so an object may be stored without a parent or an ancestor
        /// reference.
        /// </summary>
        public Nullable<int> FirstUniqueAncestorID { get; set; }
        public bool HasUniqueRoleAssignments { get; set; }
        public int ConnectedSiteID { get; set; }
        public bool IsRootWeb { get; set; }
        public string Url { get; set; }
        public Nullable<int> ListTemplateTypeID { get; set; }
        public Nullable<System.DateTime> LastUpdated { get; set; }
        public Nullable<System.DateTime> CreatedOn { get; set; }
        public Nullable<int> CreatedBy { get; set; }
        public Nullable<int> ModifiedBy { get; set; }
        public bool IsDeleted { get; set; }
    
        public virtual SharePointObjectType SharePointObjectType { get; set; }
        public virtual ICollection<SharePointSiteRoleAssignment> SharePointSiteRoleAssignments { get; set; }
        /// <summary>
        /// There are two Principal navigations because two principal foreign keys exist. The model
        /// mapping decides which of CreatedBy and ModifiedBy each one follows.
        /// </summary>
        public virtual Principal Principal { get; set; }
        public virtual Principal Principal1 { get; set; }
        public virtual ICollection<ConnectedSiteCollection> ConnectedSiteCollections { get; set; }
        public virtual Tenant Tenant { get; set; }
        public virtual ICollection<SharePointSharingLink> SharePointSharingLinks { get; set; }
        public virtual ICollection<SpObjectAlertInstance> SpObjectAlertInstance { get; set; }
    }
}
