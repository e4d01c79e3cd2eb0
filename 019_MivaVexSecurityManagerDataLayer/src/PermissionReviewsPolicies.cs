/*
 * Describes a tenant's review policy: its name, scope, recurrence, next run time, enabled flag,
 * content level and four byte-sized reviewer-type settings. It also links to the principals that
 * created it and last changed it. Its collections tie the policy to reviews, site collections,
 * review options, workflow options, resource templates and cached provisioned resources. The
 * constructor starts each of these six collections as an empty HashSet.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;
using MivaVex.SecurityManager.Base.Enums.Filters;

namespace MivaVex.SecurityManager.DataLayer
{
    public partial class PermissionReviewsPolicies
    {
        public PermissionReviewsPolicies()
        {
            this.PermissionReviews = new HashSet<PermissionReview>();
            this.ConnectedSiteCollections = new HashSet<ConnectedSiteCollection>();
            this.PermissionsReviewOptions = new HashSet<PermissionsReviewOptions>();
            this.AutomatedWorkflowOptions = new HashSet<AutomatedWorkflowOption>();
            ResourceTemplates = new HashSet<ResourceTemplate>();
            ProvisionedResourcesCaches = new HashSet<ProvisionedResourcesCache>();
        }
    
        public int Id { get; set; }
        public int TenantId { get; set; }
        public string Name { get; set; }
        public Nullable<int> CreatedById { get; set; }
        /// <summary>
        /// ReviewScope and Recurrence are plain ints, so the type accepts any integer, and what a
        /// value means is left to the code that reads it.
        /// </summary>
        public int ReviewScope { get; set; }
        public Nullable<System.DateTime> NextReviewUTC { get; set; }
        public bool IsEnabled { get; set; }
        public Nullable<int> LastModifiedById { get; set; }
        public Nullable<System.DateTime> LastModifiedOnUTC { get; set; }
        public int Recurrence { get; set; }
        /// <summary>
        /// This is an enum property, and Entity Framework stores it as its underlying integer
        /// value.
        /// </summary>
        public ContentLevelDisplayEnum ContentLevel { get; set; }
        /// <summary>
        /// Each of the four reviewer-type settings is a byte, so it holds only 0 to 255. An int
        /// such as 300 cannot be assigned without an explicit cast, and that cast wraps it to 44.
        /// </summary>
        public byte ClassicSiteReviewerTypes { get; set; }
        public byte TeamSiteReviewerTypes { get; set; }
        public byte OneDriveReviewerTypes { get; set; }
        public byte PrivateChannelReviewerTypes { get; set; }

        /// <summary>
        /// The creator and the last modifier are two separate Principal references of the same
        /// type, kept beside the nullable CreatedById and LastModifiedById values.
        /// </summary>
        public virtual Principal CreatedByPrincipal { get; set; }
        public virtual Principal LastModifiedByPrincipal { get; set; }
        /// <summary>
        /// Despite the plural name, this holds a single Tenant, not a collection.
        /// </summary>
        public virtual Tenant Tenants { get; set; }
        public virtual ICollection<PermissionReview> PermissionReviews { get; set; }
        public virtual ICollection<ConnectedSiteCollection> ConnectedSiteCollections { get; set; }
        public virtual ICollection<PermissionsReviewOptions> PermissionsReviewOptions { get; set; }
        public virtual ICollection<AutomatedWorkflowOption> AutomatedWorkflowOptions { get; set; }
        public virtual ICollection<ResourceTemplate> ResourceTemplates { get; set; }
        public virtual ICollection<ProvisionedResourcesCache> ProvisionedResourcesCaches { get; set; }
    }
}
