/*
 * Entity for a resource template. It belongs to a tenant and a principal and may point to an
 * approval policy and a permissions-review policy. It holds collections of applied policies,
 * provisioning requests and creation rules. Its virtual navigation properties let Entity Framework
 * load these relations lazily through proxies.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.DataLayer
{
    public class ResourceTemplate
    {
        public ResourceTemplate()
        {
            // The collections start as empty sets so related rows can be added before the template
            // is saved.
            this.ResourceTemplateAppliedPolicies = new HashSet<ResourceTemplateAppliedPolicy>();
            this.ProvisioningRequests = new HashSet<ProvisioningRequest>();
            this.CreationRules = new HashSet<CreationRule>();
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int ResourceType { get; set; }
        public string PropertyBag { get; set; }
        /// <summary>
        /// These foreign keys are nullable, so a template may have no approval policy or
        /// permissions-review policy.
        /// </summary>
        public Nullable<int> ApprovalPolicyId { get; set; }
        public Nullable<int> PermissionsReviewPolicyId { get; set; }
        public int TenantId { get; set; }
        public string ApplicationVersion { get; set; }
        public int CreatedBy { get; set; }
        public System.DateTime CreatedOn { get; set; }
        public int AggregateVersion { get; set; }
    
        public virtual ApprovalPolicy ApprovalPolicy { get; set; }
        public virtual PermissionReviewsPolicies PermissionReviewsPolicy { get; set; }
        public virtual ICollection<ResourceTemplateAppliedPolicy> ResourceTemplateAppliedPolicies { get; set; }
        public virtual Tenant Tenant { get; set; }
        public virtual ICollection<ProvisioningRequest> ProvisioningRequests { get; set; }
        public virtual ICollection<CreationRule> CreationRules { get; set; }
        public virtual Principal Principal { get; set; }
    }
}
