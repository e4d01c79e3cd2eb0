/*
 * Alert history row for a single SharePoint object. It extends the site row with the object name,
 * the object's full URL and a relative URL computed from that full URL.
 */
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Utilities;
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.Alerts.AlertHistoryDetails
{
    [TypeScript]
    public class SpObjectAlertHistoryDetailsGridViewModel : SiteAlertHistoryDetailsGridViewModel
    {
        [ExternalLinkColumnDefinition(nameof(ObjectFullUrl), Width = 250, HeaderText = "Object", IsPrintable = false)]
        public string ObjectName { get; set; }

        /// <summary>
        /// Mirrors ObjectName, and JsonIgnore drops it from serialized JSON. Its column sets
        /// IsAvailableOnReport = false, while ObjectName's column sets IsPrintable = false.
        /// </summary>
        [ColumnDefinition(Width = 250, HeaderText = "Object", IsAvailableOnReport = false)]
        [JsonIgnore]
        public string ExportObjectName => ObjectName;

        [ExternalLinkColumnDefinition(HeaderText = "Object URL", IsAvailableOnReport = false)]
        public string ObjectFullUrl { get; set; }

        [ExternalLinkColumnDefinition(nameof(ObjectFullUrl), IsVisibleByDefault = false, IsPrintable = false, HeaderText = "Object URL")]
        public string ObjectRelativeUrl => UrlUtilities.GetRelativeUrl(ObjectFullUrl);
    }
}
