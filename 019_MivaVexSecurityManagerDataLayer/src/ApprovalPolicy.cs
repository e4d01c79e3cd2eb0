/*
 * Stores a tenant's approval policy: a name, a description, a draft flag, an auto-approve flag and
 * an AggregateVersion counter. It also holds the approval requests made under the policy, its
 * stage definitions and the resource templates that use it.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.DataLayer
{
    public class ApprovalPolicy
    {
        /// <summary>
        /// The three collections start as empty sets, so stages and templates can be added to a new
        /// policy before it is saved, with no null checks.
        /// </summary>
        public ApprovalPolicy()
        {
            ApprovalRequests = new HashSet<ApprovalRequest>();
            ApprovalStageDefinitions = new HashSet<ApprovalStageDefinition>();
            ResourceTemplates = new HashSet<ResourceTemplate>();
        }

        public int Id { get; set; }
        public int TenantId { get; set; }
        public bool InDraftMode { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsAutoApprove { get; set; }
        public int AggregateVersion { get; set; }

        public virtual Tenant Tenant { get; set; }
        public virtual ICollection<ApprovalRequest> ApprovalRequests { get; set; }
        public virtual ICollection<ApprovalStageDefinition> ApprovalStageDefinitions { get; set; }
        public virtual ICollection<ResourceTemplate> ResourceTemplates { get; set; }
    }
}
