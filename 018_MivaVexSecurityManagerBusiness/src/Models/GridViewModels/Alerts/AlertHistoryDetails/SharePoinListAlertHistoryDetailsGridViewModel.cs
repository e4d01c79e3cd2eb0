/*
 * Alert history row for SharePoint lists. It extends the site row with the list name, the list's
 * full URL and a relative URL computed from that full URL.
 */
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Utilities;
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.Alerts.AlertHistoryDetails
{
    [TypeScript]
    public class SharePoinListAlertHistoryDetailsGridViewModel : SiteAlertHistoryDetailsGridViewModel
    {
        [ExternalLinkColumnDefinition(nameof(ListFullUrl), Width = 250, HeaderText = "List", IsPrintable = false)]
        public string ListName { get; set; }

        /// <summary>
        /// Same text as ListName, under a plain column definition with IsAvailableOnReport = false.
        /// JsonIgnore keeps it out of serialized rows, while ListName's own column is marked not
        /// printable.
        /// </summary>
        [ColumnDefinition(Width = 250, HeaderText = "List", IsAvailableOnReport = false)]
        [JsonIgnore]
        public string ExportListName => ListName;

        [ExternalLinkColumnDefinition(HeaderText = "List URL", IsAvailableOnReport = false)]
        public string ListFullUrl { get; set; }

        [ExternalLinkColumnDefinition(nameof(ListFullUrl), IsVisibleByDefault = false, IsPrintable = false, HeaderText = "List URL")]
        public string ListRelativeUrl => UrlUtilities.GetRelativeUrl(ListFullUrl);
    }
}
