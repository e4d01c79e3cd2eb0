/*
 * Records a provisioning request made within a tenant: its provision type, requester id, state,
 * request object as text, error text, request time, optional template and aggregate version. It
 * links to the tenant, the principal and the template. Related approval requests sit in a
 * collection that the constructor starts empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace MivaVex.SecurityManager.DataLayer
{
    public partial class ProvisioningRequest
    {
        public ProvisioningRequest()
        {
            this.ApprovalRequests = new HashSet<ApprovalRequest>();
        }
    
        public int ID { get; set; }
        public int ResourceProvisionType { get; set; }
        public int RequesterID { get; set; }
        public int TenantID { get; set; }
        public int State { get; set; }
        /// <summary>
        /// This is held as raw text that this class does not parse or check. State above is
        /// likewise a plain int whose type sets no bound on it.
        /// </summary>
        public string ProvisionObject { get; set; }
        public string ErrorMsg { get; set; }
        public System.DateTime RequestedOn { get; set; }
        public Nullable<int> TemplateID { get; set; }
        public int AggregateVersion { get; set; }

        public virtual Tenant Tenant { get; set; }
        public virtual ICollection<ApprovalRequest> ApprovalRequests { get; set; }
        public virtual Principal Principal { get; set; }
        public virtual ResourceTemplate ResourceTemplate { get; set; }
    }
}
