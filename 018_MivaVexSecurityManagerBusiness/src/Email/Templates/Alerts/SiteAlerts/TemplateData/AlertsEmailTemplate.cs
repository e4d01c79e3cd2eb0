/*
 * Renders the alert email by filling placeholders in the AlertsEmailTemplate.html text. It writes
 * up to three alert detail blocks as HTML, flags that hide unused blocks and a missing logo, the
 * number of hits beyond the first three, and a link to the alert instance's history details page.
 */
using MivaVex.SecurityManager.Base.Email;
using MivaVex.SecurityManager.Business.Alerts.AlertDetails;
using System.Collections.Generic;
using System.Text;

namespace MivaVex.SecurityManager.Business.Email.Templates.Alerts.SiteAlerts.TemplateData
{
    public class AlertsEmailTemplate : BaseEmailTemplate
    {
        public override string TemplateName => "AlertsEmailTemplate.html";
        public AlertsEmailTemplateData Data { get; set; } 
        public AlertsEmailTemplate(AlertsEmailTemplateData data)
        {
            Data = data;
        }

        protected override string templateToString(IEmailTemplateProvider templateProvider)
        {
            StringBuilder stringBuilder = GetTemplateTextFromFile(templateProvider);

            List<AlertDetailsDataBase> alertHits = Data.Details;
            // For example, a TotalAlertHitCount of 5 gives 2, and the "more" section is shown. A
            // count of 2 gives -1, and the section is hidden.
            var numberOfAlertHitsBeyondFirstThree = this.Data.TotalAlertHitCount - 3;
            
            // Slots 1 to 3 map to list indexes 0 to 2. With two details, slot 3 is marked hidden
            // and its {alertDetails3} placeholder is left in the text.
            for (int i = 1; i <= 3; i++)
            {
                if (alertHits.Count >= i)
                {
                    stringBuilder.Replace($"{{alertDetails{i}}}", alertHits[i - 1].GenerateHtml());
                    stringBuilder.Replace($"{{hideAlertDetails{i}}}", "false");
                }
                else
                {
                    stringBuilder.Replace($"{{hideAlertDetails{i}}}", "true");
                }
            }

            stringBuilder.Replace("{logoUrl}", Data.LogoUrl);
            // bool.ToString yields "True" or "False".
            stringBuilder.Replace("{hideLogo}", string.IsNullOrEmpty(Data.LogoUrl).ToString());
            stringBuilder.Replace("{alertType}", Data.AlertType);
            stringBuilder.Replace("{hideMoreThan3Alerts}", (numberOfAlertHitsBeyondFirstThree <= 0).ToString());
            stringBuilder.Replace("{numberOfAlertsBeyondFirstThree}", numberOfAlertHitsBeyondFirstThree.ToString());
            // The link combines the tenant GUID, the history details route and the alert instance
            // ID.
            stringBuilder.Replace("{goToAlertDetailsLink}", EmailHelper.CreateLinkToPoint(this.Data.TenantGuid.ToString(), "alerts/history/details", this.Data.AlertInstanceId.ToString()));

            return stringBuilder.ToString();
        }
    }
}
