/*
 * Alert detail for a group: after the shared rows it adds one "Group" row, linked to SiteUrl when
 * one is set and plain encoded text otherwise.
 */
using System;
using System.Text;

namespace MivaVex.SecurityManager.Business.Alerts.AlertDetails
{
    public class GroupAndTeamAlertDetailsData : AlertDetailsDataBase
    {
        public string GroupName { get; set; }
        public Guid? GroupGuid { get; set; }
        public int? SiteDatabaseId { get; set; }
        public string SiteUrl { get; set; }

        protected override void generateAdditionalHtml(StringBuilder stringBuilder)
        {
            stringBuilder.Append(createHtmlLinkPropertyRow("Group", GroupName, SiteUrl));
        }
    }
}
