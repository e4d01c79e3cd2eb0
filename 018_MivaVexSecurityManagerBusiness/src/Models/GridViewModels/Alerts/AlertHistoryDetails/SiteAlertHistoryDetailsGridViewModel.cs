/*
 * Alert history row for sites. It adds the site name, linked through SiteDatabaseId, the full site
 * URL and a relative form. The list and object rows derive from this class.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.Alerts.AlertHistoryDetails
{
    [TypeScript]
    public class SiteAlertHistoryDetailsGridViewModel : AlertHistoryDetailsGridViewModelBase
    {
        [DrillToLinkedColumnDefinition(nameof(SiteDatabaseId), EntityTypeEnum.Team, HasIcon = false, Width = 200, HeaderText = "Site")]
        public string SiteName { get; set; }


        [ColumnDefinition(HeaderText = "Site URL", IsAvailableOnReport = false)]
        public string SiteUrl { get; set; }

        /// <summary>
        /// Computed on each read from SiteUrl, so only SiteUrl needs to be set. Its column
        /// definition names SiteUrl and is hidden by default.
        /// </summary>
        [ExternalLinkColumnDefinition(nameof(SiteUrl), IsVisibleByDefault = false, IsPrintable = false, HeaderText = "Site URL")]
        public string SiteRelativeUrl => UrlUtilities.GetRelativeUrl(SiteUrl);

        [TypeScriptIsNullable]
        public int? SiteDatabaseId { get; set; }
    }
}
