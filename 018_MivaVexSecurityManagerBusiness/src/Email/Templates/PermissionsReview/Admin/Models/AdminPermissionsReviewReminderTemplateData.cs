/*
 * Adds reminder-only values: the number of distinct valid reviewers, sites without one, and the
 * settings-page link.
 */
namespace MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview.Admin.Models
{
    public class AdminPermissionsReviewReminderTemplateData: AdminPermissionsReviewBaseTemplateData
    {
        public int SiteOwnersCount { get; set; } = 0;
        public int OrphanCount { get; set; } = 0;
        public string LinkToPointSettingsPath { get; set; }
    }
}
