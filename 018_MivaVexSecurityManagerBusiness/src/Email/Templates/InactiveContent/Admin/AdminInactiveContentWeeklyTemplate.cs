/*
 * Renders the weekly inactive content email for admins. It fills placeholders in
 * AdminInactiveContentWeeklyTemplate.html with the admin's name, the reporting period, two counts,
 * two links and a flag that hides the "requires attention" part.
 */
using MivaVex.SecurityManager.Base.Email;
using MivaVex.SecurityManager.Business.Email.Templates.InactiveContent.Admin.Models;

namespace MivaVex.SecurityManager.Business.Email.Templates.InactiveContent.Admin
{
    public class AdminInactiveContentWeeklyTemplate : BaseEmailTemplate
    {
        public override string TemplateName => "AdminInactiveContentWeeklyTemplate.html";
        public AdminInactiveContentWeeklyTemplateData Data { get; set; }
        
        public AdminInactiveContentWeeklyTemplate(AdminInactiveContentWeeklyTemplateData data)
        {
            Data = data;
        }

        protected override string templateToString(IEmailTemplateProvider templateProvider)
        {
            
            // The dates use ToShortDateString, so their format follows the current culture. The
            // two links and the hide flag are computed properties, worked out when this chain
            // reads them. The flag is written as "True" or "False".
            return GetTemplateTextFromFile(templateProvider)
                .Replace("{adminName}", Data.AdminName)
                .Replace("{datePeriodFrom}", Data.DatePeriodFrom.ToShortDateString())
                .Replace("{datePeriodTo}", Data.DatePeriodTo.ToShortDateString())
                .Replace("{inactiveCount}", Data.InactiveCount.ToString())
                .Replace("{requiresAttentionCount}", Data.RequiresAttentionCount.ToString())
                .Replace("{discoverMoreLink}", Data.DiscoverMoreLink)
                .Replace("{resolveNowLink}", Data.ResolveNowLink)
                .Replace("{hideRequiresAttention}", Data.HideRequiresAttention.ToString())
                .ToString();
        }
    }
}
