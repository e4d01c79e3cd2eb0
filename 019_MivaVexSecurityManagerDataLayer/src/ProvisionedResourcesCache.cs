/*
 * Stores, for each tenant, a resource identified by a Guid with its int type, a set of policy ids
 * held in one string, and an optional review id, plus links to a review policy and the tenant.
 */
using System;


namespace MivaVex.SecurityManager.DataLayer
{ 
    public partial class ProvisionedResourcesCache  
    {
        public int TenantId { get; set; }
        public Guid ResourceId { get; set; }
        public int ResourceType { get; set; }
        public string PolicyIds { get; set; }
        public int? PermissionsReviewId { get; set; }

        public virtual PermissionReviewsPolicies PermissionReviewsPolicy { get; set; }
        public virtual Tenant Tenant { get; set; }
    }
}
