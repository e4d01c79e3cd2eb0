/*
 * Defines a tenant policy: a name, a type from PolicyTypeEnum, options held as JSON text, and an
 * enabled flag. It links to site collections, to applied resource templates, and to three separate
 * sets of workflow options that reference it as a default. The constructor starts all five
 * collections empty.
 */
using System;
using MivaVex.SecurityManager.Base.Enums.Policies;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.DataLayer
{
    public partial class Policy
    {
        public Policy()
        {
            this.ConnectedSiteCollections = new HashSet<ConnectedSiteCollection>();
            this.AutomatedWorkflowDefaultMinOwnersPolicies = new HashSet<AutomatedWorkflowOption>();
            this.AutomatedWorkflowDefaultMaxOwnersPolicies = new HashSet<AutomatedWorkflowOption>();
            this.AutomatedWorkflowDefaultOrphanedResourcesPolicies = new HashSet<AutomatedWorkflowOption>();
            ResourceTemplateAppliedPolicies = new HashSet<ResourceTemplateAppliedPolicy>();
        }
    
        public int Id { get; set; }
        public int TenantId { get; set; }
        public string Name { get; set; }
        public PolicyTypeEnum Type { get; set; }
        /// <summary>
        /// The options are kept as a raw string, and this class neither parses nor checks the JSON.
        /// </summary>
        public string OptionsJson { get; set; }
        public bool IsEnabled { get; set; }

        public virtual Tenant Tenant { get; set; }
        public virtual ICollection<ConnectedSiteCollection> ConnectedSiteCollections { get; set; }
        /// <summary>
        /// These three collections share the AutomatedWorkflowOption type but are distinct
        /// relationships. An item in one is not placed in the others by this class.
        /// </summary>
        public virtual ICollection<AutomatedWorkflowOption> AutomatedWorkflowDefaultMinOwnersPolicies { get; set; }
        public virtual ICollection<AutomatedWorkflowOption> AutomatedWorkflowDefaultMaxOwnersPolicies { get; set; }
        public virtual ICollection<AutomatedWorkflowOption> AutomatedWorkflowDefaultOrphanedResourcesPolicies { get; set; }
        public virtual ICollection<ResourceTemplateAppliedPolicy> ResourceTemplateAppliedPolicies { get; set; }
    }
}
