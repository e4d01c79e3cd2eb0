/*
 * Alert detail for a SharePoint object: adds an "Object" row linked to SpObjectFullUrl, followed
 * by the inherited "Site" row built from SiteUrl.
 */
using System.Text;

namespace MivaVex.SecurityManager.Business.Alerts.AlertDetails
{
    public class SpObjectAlertDetailsData : SiteAlertDetailsData
    {
        public string SpObjectName { get; set; }
        public string SpObjectRelativeUrl { get; set; }
        public string SpObjectFullUrl { get; set; }

        protected override void generateAdditionalHtml(StringBuilder stringBuilder)
        {
            stringBuilder.Append(createHtmlLinkPropertyRow("Object", SpObjectName, SpObjectFullUrl));
            base.generateAdditionalHtml(stringBuilder);
        }
    }
}
