/*
 * Adds the completed-email tallies for incomplete sites, orphaned sites and distinct assigned
 * owners, each starting at zero before the service increments it.
 */
namespace MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview.Admin.Models
{
    public class AdminPermissionsReviewCompletedTemplateData : AdminPermissionsReviewBaseTemplateData
    {
        public int IncompleteCount { get; set; } = 0;
        public int OrphanedCount { get; set; } = 0;
        public int SiteOwnersCount { get; set; } = 0;
    }
}
