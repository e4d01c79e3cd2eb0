/*
 * Alert detail for a team: after the shared rows it adds one "Team" row with the team name, linked
 * to SiteUrl when that is set.
 */
using System.Text;

namespace MivaVex.SecurityManager.Business.Alerts.AlertDetails
{
    public class TeamAlertDetailsData : AlertDetailsDataBase
    {
        public string TeamName { get; set; }
        public string AuditTeamGuid { get; set; }
        public int? SiteDatabaseId { get; set; }
        public string SiteUrl { get; set; }

        protected override void generateAdditionalHtml(StringBuilder stringBuilder)
        {
            stringBuilder.Append(createHtmlLinkPropertyRow("Team", TeamName, SiteUrl));
        }
    }
}
