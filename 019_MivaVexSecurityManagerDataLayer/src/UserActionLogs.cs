/*
 * An entity for one logged action within a tenant, holding a short Type and State, an optional
 * principal, and a required start time with a nullable end time. Detail rows and policy violation
 * logs hang off it as child collections.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.DataLayer
{
 
    public class UserActionLogs
    {
        /// <summary>
        /// Empty sets let details and violation logs be added before the entry is saved, while the
        /// single navigations stay null until assigned or loaded.
        /// </summary>
        public UserActionLogs()
        {
            this.UserActionLogDetails = new HashSet<UserActionLogDetails>();
            this.PolicyViolationLogs = new HashSet<PolicyViolationLog>();
        }
        
        public int Id { get; set; }
        public short Type { get; set; }
        public Nullable<int> PrincipalId { get; set; }
        public short State { get; set; }
        public string InitialDetails { get; set; }
        public System.DateTime ExecutionStartTime { get; set; }
        /// <summary>
        /// The start time is required but the end time may be null, so an entry can be stored
        /// before its action ends.
        /// </summary>
        public Nullable<System.DateTime> ExecutionEndTime { get; set; }
        public int TenantId { get; set; }
    
        public virtual ICollection<UserActionLogDetails> UserActionLogDetails { get; set; }
        public virtual Principal Principal { get; set; }
        public virtual Tenant Tenant { get; set; }
        public virtual PermissionsReviewAction PermissionsReviewAction { get; set; }
        public virtual ICollection<PolicyViolationLog> PolicyViolationLogs { get; set; }
    }
}
