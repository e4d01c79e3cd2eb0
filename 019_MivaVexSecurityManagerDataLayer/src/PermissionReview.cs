/*
 * Represents one permission review of a tenant: its request and due dates, optional completion
 * date, status, email step and reminder tracking. It links to the principal, the tenant, tasks,
 * per-site and per-user reviews, recorded actions and policies. The constructor gives each of the
 * five collections an empty set, so a new review can be filled before it is saved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace MivaVex.SecurityManager.DataLayer
{
    public partial class PermissionReview
    {
        /// <summary>
        /// Only the collections are created here. Principal and Tenant stay null until they are
        /// assigned or loaded.
        /// </summary>
        public PermissionReview()
        {
            this.SitePermissionReviews = new HashSet<SitePermissionReview>();
            this.Tasks = new HashSet<PointTask>();
            this.UserPermissionReviews = new HashSet<UserPermissionReview>();
            this.PermissionsReviewActions = new HashSet<PermissionsReviewAction>();
            this.PermissionReviewsPolicies = new HashSet<PermissionReviewsPolicies>();
        }
    
        public int Id { get; set; }
        public int TenantId { get; set; }
        public System.DateTime DueDate { get; set; }
        public System.DateTime RequestDate { get; set; }
        /// <summary>
        /// This is nullable, and nothing here ties it to Status, so setting one leaves the other
        /// unchanged.
        /// </summary>
        public Nullable<System.DateTime> CompletedDate { get; set; }
        public int Status { get; set; }
        public int EmailStep { get; set; }
        public Nullable<System.DateTime> LastAutomatedMailSent { get; set; }
        /// <summary>
        /// The manual reminder is held in two independent nullable fields, so one can be set
        /// without the other.
        /// </summary>
        public Nullable<int> ManualReminderSentByPrincipalId { get; set; }
        public Nullable<System.DateTime> ManualReminderSentDateTimeUtc { get; set; }
        public bool IsManual { get; set; }

        public virtual ICollection<SitePermissionReview> SitePermissionReviews { get; set; }
        public virtual ICollection<PointTask> Tasks { get; set; }
        public virtual Principal Principal { get; set; }
        public virtual ICollection<UserPermissionReview> UserPermissionReviews { get; set; }
        public virtual Tenant Tenant { get; set; }
        public virtual ICollection<PermissionsReviewAction> PermissionsReviewActions { get; set; }
        public virtual ICollection<PermissionReviewsPolicies> PermissionReviewsPolicies { get; set; }
    }
}
