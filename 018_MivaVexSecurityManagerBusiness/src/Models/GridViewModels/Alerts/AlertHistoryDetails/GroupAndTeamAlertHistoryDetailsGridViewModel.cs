/*
 * Alert history row for groups, adding the group name, its database id, its URL and a relative URL
 * to the base columns. It carries no TypeScript attribute, unlike the site, list and object rows.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.Alerts.AlertHistoryDetails
{
    public class GroupAndTeamAlertHistoryDetailsGridViewModel : AlertHistoryDetailsGridViewModelBase
    {
        [DrillToLinkedColumnDefinition(nameof(SiteDatabaseId), EntityTypeEnum.Team, HasIcon = false, Width = 200, HeaderText = "Group")]
        public string GroupName { get; set; }


        [TypeScriptIsNullable]
        public int? SiteDatabaseId { get; set; }

        [ColumnDefinition(HeaderText = "Group URL", IsAvailableOnReport = false)]
        public string SiteUrl { get; set; }

        /// <summary>
        /// Computed on every read from SiteUrl through UrlUtilities.GetRelativeUrl. The full
        /// SiteUrl column sets IsAvailableOnReport = false, while this column is hidden by default
        /// and not printable.
        /// </summary>
        [ExternalLinkColumnDefinition(nameof(SiteUrl), IsVisibleByDefault = false, IsPrintable = false, HeaderText = "Group URL")]
        public string SiteRelativeUrl => UrlUtilities.GetRelativeUrl(SiteUrl);
    }
}
