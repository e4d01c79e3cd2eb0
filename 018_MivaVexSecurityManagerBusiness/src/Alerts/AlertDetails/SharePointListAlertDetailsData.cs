/*
 * Alert detail for a SharePoint list: adds a "List" row linked to ListUrl, then the inherited
 * "Site" row, so the list appears before the site.
 */
using System;
using System.Text;

namespace MivaVex.SecurityManager.Business.Alerts.AlertDetails
{
    public class SharePointListAlertDetailsData : SiteAlertDetailsData
    {
        public Guid ListGuid { get; set; }
        public string ListName { get; set; }
        public string ListUrl { get; set; }

        protected override void generateAdditionalHtml(StringBuilder stringBuilder)
        {
            stringBuilder.Append(createHtmlLinkPropertyRow("List", ListName, ListUrl));
            base.generateAdditionalHtml(stringBuilder);
        }
    }
}
