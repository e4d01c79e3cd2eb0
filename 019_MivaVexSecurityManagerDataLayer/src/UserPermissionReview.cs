/*
 * Ties a user, a site and a permission review together through three int ids, with an optional
 * role type and a navigation to each related entity, including the site-level review record.
 */
using System;

namespace MivaVex.SecurityManager.DataLayer
{
    public class UserPermissionReview
    {
        public int PermissionReviewId { get; set; }
        public int SiteId { get; set; }
        public int UserId { get; set; }

        public Nullable<int> RoleType { get; set; }

        public virtual ConnectedSiteCollection ConnectedSiteCollection { get; set; }
        public virtual Principal Principal { get; set; }
        public virtual PermissionReview PermissionReview { get; set; }
        public virtual SitePermissionReview SitePermissionReview { get; set; }
    }
}
