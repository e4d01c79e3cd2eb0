/*
 * Entity for the review of one site within a permission review. It holds an integer status, the
 * optional completing user and date, a comment and the name of the applied policy. It also holds
 * the per-user reviews under it.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.DataLayer
{
    public class SitePermissionReview
    {
        public SitePermissionReview()
        {
            // Starts empty so user reviews can be attached before saving.
            this.UserPermissionReviews = new HashSet<UserPermissionReview>();
        }

        public int PermissionReviewId { get; set; }
        public int SiteId { get; set; }
        public int Status { get; set; }
        public Nullable<int> CompletedByUserId { get; set; }
        public Nullable<System.DateTime> CompletedDate { get; set; }
        public string Comment { get; set; }
        public string AppliedPermissionsReviewPolicyName { get; set; }

        public virtual PermissionReview PermissionReview { get; set; }
        public virtual Principal Principal { get; set; }
        public virtual ConnectedSiteCollection ConnectedSiteCollection { get; set; }
        public virtual ICollection<UserPermissionReview> UserPermissionReviews { get; set; }
    }
}
