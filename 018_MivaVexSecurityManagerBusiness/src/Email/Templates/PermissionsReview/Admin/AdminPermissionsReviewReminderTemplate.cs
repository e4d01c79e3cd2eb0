/*
 * Fills the admin reminder email. It loads the HTML text through the inherited
 * GetTemplateTextFromFile and replaces the name, date, count, link and visibility tokens with
 * values from data built by AdminPermissionsReviewTemplateService.GenerateReminderTemplateData.
 * The base class gets the same object as summary counts, with tiles shown.
 */
using System.Text;
using MivaVex.SecurityManager.Base.Email;
using MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview.Admin.Models;

namespace MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview.Admin
{
    public class AdminPermissionsReviewReminderTemplate : PermissionsReviewSummaryCountsTemplateBase
    {
        public AdminPermissionsReviewReminderTemplateData Data { get; }
        
        public AdminPermissionsReviewReminderTemplate(AdminPermissionsReviewReminderTemplateData data) 
        {
            Data = data;
        }

        public override string TemplateName => "AdminPermissionsReviewReminderTemplate.html";
        
        protected override PermissionsReviewSummaryCountsTemplateData _data => Data;

        protected override bool _shouldHideTiles => false;

        protected override StringBuilder templateToStringBuilder(IEmailTemplateProvider templateProvider)
        {
            var str = GetTemplateTextFromFile(templateProvider);

            // Each Replace returns the same builder, so the chain edits str itself. {hideOrphans}
            // becomes "True" only when OrphanCount is zero, for example "False" when two sites
            // have no valid reviewer.
            str
                .Replace("{adminName}", Data.AdminName)
                .Replace("{requestDate}", Data.RequestDate.ToLocalTime().ToShortDateString())
                .Replace("{siteOwnersCount}", Data.SiteOwnersCount.ToString())
                .Replace("{orphanCount}", Data.OrphanCount.ToString())
                .Replace("{linkToPointSettings}", Data.LinkToPointSettingsPath)
                .Replace("{linkToPointPath}", Data.LinkToPointPath)
                .Replace("{hideOrphans}", (Data.OrphanCount == 0).ToString());
            return str;
        }
    }
}
