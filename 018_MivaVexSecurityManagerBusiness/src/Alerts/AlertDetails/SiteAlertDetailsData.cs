/*
 * Alert detail for a site: adds a "Site" row that shows the relative form of SiteUrl as text while
 * linking to the full SiteUrl.
 */
using System;
using System.Text;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Business.Alerts.AlertDetails
{
    public class SiteAlertDetailsData : AlertDetailsDataBase
    {
        public string SiteUrl { get; set; }
        public Guid? SiteGuid { get; set; }
        public int? SiteDatabaseId { get; set; }

        protected override void generateAdditionalHtml(StringBuilder stringBuilder)
        {
            stringBuilder.Append(createHtmlLinkPropertyRow("Site", UrlUtilities.GetRelativeUrl(SiteUrl), SiteUrl));
        }
    }
}
