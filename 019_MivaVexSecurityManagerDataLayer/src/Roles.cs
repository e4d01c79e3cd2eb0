/*
 * Entity for a role in a tenant. It carries both an integer RoleId and a Guid Id, plus an optional
 * MembershipId, and links to a principal, a tenant and approval stage requirements.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.DataLayer
{
    public class Roles
    {
        public Roles()
        {
            // Starts empty so requirements can be attached before the role is saved.
            this.ApprovalStageRequirements = new HashSet<ApprovalStageRequirement>();
        }
    
        public int RoleId { get; set; }
        public int TenantId { get; set; }
        public System.Guid Id { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string RoleTemplateId { get; set; }
        public Nullable<int> MembershipId { get; set; }
    
        public virtual Principal Principals { get; set; }
        public virtual Tenant Tenants { get; set; }
        public virtual ICollection<ApprovalStageRequirement> ApprovalStageRequirements { get; set; }
    }
}
