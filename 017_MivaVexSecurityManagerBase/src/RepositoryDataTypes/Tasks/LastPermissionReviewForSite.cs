/*
 * Tells whether a site has had an earlier permission review; IsFirstReview is true exactly when
 * FormerReviewId is null.
 */
using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    public class LastPermissionReviewForSite
    {
        public int? FormerReviewId { get; set; }
        public DateTime? ReviewPermissionsFrom { get; set; }
        public bool IsFirstReview
        {
            get => FormerReviewId == null;
        }
    }
}
