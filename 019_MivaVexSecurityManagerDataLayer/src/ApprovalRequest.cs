/*
 * Stores one approval request within a tenant: the requester, the optional governing policy, an
 * integer status and the requested item, described by a type, a name and an optional provisioning
 * request id. It also keeps the request and resolution times and an AggregateVersion counter.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.DataLayer
{
    public class ApprovalRequest
    {
        /// <summary>
        /// Process stages and responses start as empty sets, so a new request can collect them
        /// right away.
        /// </summary>
        public ApprovalRequest()
        {
            ApprovalRequestProcessStages = new HashSet<ApprovalRequestProcessStage>();
            ApprovalRequestResponses = new HashSet<ApprovalRequestRespons>();
        }

        public int Id { get; set; }
        public int TenantId { get; set; }
        public int RequesterId { get; set; }
        /// <summary>
        /// Nullable, so a request can be stored with no policy attached.
        /// </summary>
        public int? PolicyId { get; set; }
        public int Status { get; set; }
        public string RequestItem_Type { get; set; }
        public int? RequestItem_ProvisionResourceRequestId { get; set; }
        public string RequestItem_Name { get; set; }
        public DateTime RequestedOn { get; set; }
        public DateTime? ResolvedOn { get; set; }
        public int AggregateVersion { get; set; }

        public virtual Principal Principal { get; set; }
        public virtual ProvisioningRequest ProvisioningRequest { get; set; }
        public virtual Tenant Tenant { get; set; }
        public virtual ICollection<ApprovalRequestProcessStage> ApprovalRequestProcessStages { get; set; }
        public virtual ApprovalPolicy ApprovalPolicy { get; set; }
        public virtual ICollection<ApprovalRequestRespons> ApprovalRequestResponses { get; set; }
    }
}
