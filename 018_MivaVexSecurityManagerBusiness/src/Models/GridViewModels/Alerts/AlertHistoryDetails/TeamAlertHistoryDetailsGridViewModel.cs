/*
 * Alert history row for Teams, adding the team name, its database id, its URL and a relative URL.
 * The team name column uses MinWidth where the group and site variants use Width.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.Alerts.AlertHistoryDetails
{
    public class TeamAlertHistoryDetailsGridViewModel : AlertHistoryDetailsGridViewModelBase
    {
        [DrillToLinkedColumnDefinition(nameof(SiteDatabaseId), EntityTypeEnum.Team, HasIcon = false, MinWidth = 200, HeaderText = "Team")]
        public string TeamName { get; set; }


        [TypeScriptIsNullable]
        public int? SiteDatabaseId { get; set; }

        [ColumnDefinition(HeaderText = "Team URL", IsAvailableOnReport = false)]
        public string SiteUrl { get; set; }

        [ExternalLinkColumnDefinition(nameof(SiteUrl), HeaderText = "Team URL", IsVisibleByDefault = false, IsPrintable = false)]
        public string SiteRelativeUrl => UrlUtilities.GetRelativeUrl(SiteUrl);

        /// <summary>
        /// Overrides the base IpAddress only to swap its ColumnDefinition for
        /// ExcludedColumnDefinition. Storage and accessors stay plain auto-properties.
        /// </summary>
        [ExcludedColumnDefinition]
        public override string IpAddress { get; set; }
    }
}
