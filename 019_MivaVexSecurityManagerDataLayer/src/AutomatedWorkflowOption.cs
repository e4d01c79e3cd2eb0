/*
 * Holds a tenant's default policy choices for minimum owners, maximum owners, orphaned resources
 * and permission reviews. Each id is nullable, so a tenant may leave any default unset; the first
 * three point at Policy rows and the last at a PermissionReviewsPolicies row.
 */
namespace MivaVex.SecurityManager.DataLayer
{
    public class AutomatedWorkflowOption
    {
        public int TenantId { get; set; }
        public int? DefaultMinOwnersPolicyId { get; set; }
        public int? DefaultMaxOwnersPolicyId { get; set; }
        public int? DefaultOrphanedResourcesPolicyId { get; set; }
        public int? DefaultPermissionsReviewPolicyId { get; set; }

        public virtual Tenant Tenant { get; set; }
        public virtual Policy DefaultMinOwnersPolicy { get; set; }
        public virtual Policy DefaultMaxOwnersPolicy { get; set; }
        public virtual Policy DefaultOrphanedResourcesPolicy { get; set; }
        public virtual PermissionReviewsPolicies PermissionReviewsPolicy { get; set; }
    }
}
