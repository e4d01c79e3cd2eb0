/*
 * Represents a user's task within a tenant, with a category, a status and an optional completion
 * date. It links to the principal, the tenant, permission reviews, inactive-content user tasks and
 * policy-violation tasks. The constructor starts all three collections empty, so related items can
 * be added to a new task at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace MivaVex.SecurityManager.DataLayer
{
    public partial class PointTask
    {
        public PointTask()
        {
            this.PermissionReviews = new HashSet<PermissionReview>();
            this.InactiveContentUserTasks = new HashSet<InactiveContentUserTask>();
            this.PolicyViolationTasks = new HashSet<PolicyViolationTask>();
        }
    
        public int Id { get; set; }
        public int TenantId { get; set; }
        public int UserId { get; set; }
        public int CategoryId { get; set; }
        /// <summary>
        /// Status and CompletedDate are independent properties, so updating one does not change the
        /// other.
        /// </summary>
        public int Status { get; set; }
        public Nullable<System.DateTime> CompletedDate { get; set; }

        public virtual ICollection<PermissionReview> PermissionReviews { get; set; }
        public virtual Principal Principal { get; set; }
        public virtual ICollection<InactiveContentUserTask> InactiveContentUserTasks { get; set; }
        public virtual Tenant Tenant { get; set; }
        public virtual  ICollection<PolicyViolationTask > PolicyViolationTasks { get; set; }
    }
}
