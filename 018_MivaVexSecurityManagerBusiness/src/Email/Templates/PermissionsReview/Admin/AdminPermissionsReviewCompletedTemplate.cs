/*
 * Fills the admin "review completed" email. It loads the HTML text through the inherited
 * GetTemplateTextFromFile, then replaces each placeholder token with a value from the data object.
 * That object is built by AdminPermissionsReviewTemplateService.GenerateCompletedTemplateData,
 * which already converts RequestDate to local time. The base class receives the same object as
 * summary counts and is told not to hide its tiles.
 */
using System.Text;
using MivaVex.SecurityManager.Base.Email;
using MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview.Admin.Models;

namespace MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview.Admin
{
    public class AdminPermissionsReviewCompletedTemplate : PermissionsReviewSummaryCountsTemplateBase
    {
        public AdminPermissionsReviewCompletedTemplateData Data { get; }
        
        public AdminPermissionsReviewCompletedTemplate(AdminPermissionsReviewCompletedTemplateData data) 
        {
            Data = data;
        }

        public override string TemplateName => "AdminPermissionsReviewCompletedTemplate.html";
        
        protected override PermissionsReviewSummaryCountsTemplateData _data => Data;

        protected override bool _shouldHideTiles => false;
        
        protected override StringBuilder templateToStringBuilder(IEmailTemplateProvider templateProvider)
        {
            var str = GetTemplateTextFromFile(templateProvider);
            
            // StringBuilder.Replace changes str in place, so the results of these calls need not
            // be reassigned; the admin name fills the {userDisplayName} token.
            str.Replace("{userDisplayName}", Data.AdminName);
            str.Replace("{requestDate}", Data.RequestDate.ToShortDateString());
            str.Replace("{incompleteCount}",$"{Data.IncompleteCount}" );
            str.Replace("{linkToPoint}", Data.LinkToPointPath);
            // When IncompleteCount is zero, {hideIncomplete} becomes "True" and {hideComplete}
            // becomes "False"; any other count swaps them. bool.ToString gives these capitalised
            // words.
            var hasIncomplete = Data.IncompleteCount == 0;
            str.Replace("{hideIncomplete}", hasIncomplete.ToString());
            str.Replace("{hideComplete}", (!hasIncomplete).ToString());
            return str;
        }
    }
}
