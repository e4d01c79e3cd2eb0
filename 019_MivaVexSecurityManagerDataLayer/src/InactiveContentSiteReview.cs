/*
 * Tracks one review of an inactive site within a tenant: its integer status, request and due
 * dates, and the completing principal, completion time, action taken and comment. It also holds
 * the per-user tasks for the review.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.DataLayer
{
    public class InactiveContentSiteReview
    {
        /// <summary>
        /// Per-user tasks start as an empty set, so they can be added to a new review.
        /// </summary>
        public InactiveContentSiteReview()
        {
            InactiveContentUserTasks = new HashSet<InactiveContentUserTask>();
        }

        public int Id { get; set; }
        public int SiteId { get; set; }
        public int TenantId { get; set; }
        public int Status { get; set; }
        public DateTime RequestDate { get; set; }
        public DateTime DueDate { get; set; }
        /// <summary>
        /// The completing principal, time and action are all nullable, so a review can be stored
        /// before it is completed.
        /// </summary>
        public int? CompletedBy { get; set; }
        public DateTime? CompletedOn { get; set; }
        public int? CompletedAction { get; set; }
        public string Comment { get; set; }

        public virtual Principal Principal { get; set; }
        public virtual ICollection<InactiveContentUserTask> InactiveContentUserTasks { get; set; }
        public virtual ConnectedSiteCollection ConnectedSiteCollection { get; set; }
        public virtual Tenant Tenant { get; set; }
    }
}
