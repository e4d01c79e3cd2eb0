/*
 * Row model for the inactive content report, one row per resource shown with a site-style icon.
 * For each of SharePoint, Exchange, Teams and Yammer it pairs an activity status column (positions
 * 4, 6, 8 and 10) with a last-activity date column that is hidden by default. IsActive folds the
 * four statuses into one server-side flag. Lifecycle monitoring appears as a non-printable boolean
 * column, with a string twin for export.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels
{
    [TypeScript]
    public class InactiveContentReportGridViewModel : GridRowData, ISiteIconFormatter
    {
        [DrillColumnDefinition(linkTargetType: LinkTargetTypeEnum.Internal, MinWidth = 200, Position = 1)]
        public override string Name { get; set; }

        [  ActivityColumnDefinition(HeaderText = "SharePoint Activity", MinWidth = 100, Position = 4, Tooltip = "Based on the last date when a file was viewed, edited, or downloaded.")]
        [TypeScriptIsNullable]
        public ActivityTypeEnum? IsSharePointUsed { get; set; }

        [DateColumnDefinition(HeaderText = "SharePoint Last Activity Date", IsVisibleByDefault = false, MinWidth = 170)]
        [TypeScriptIsNullable]
        public DateTime? SharePointLastActivityDate { get; set; }

        [ActivityColumnDefinition(HeaderText = "Exchange Activity", MinWidth = 100, Position = 6, Tooltip = "Based on the last date when an e-mail was delivered to the group. ")]
        [TypeScriptIsNullable]
        public ActivityTypeEnum? IsExchangeUsed { get; set; }

        [DateColumnDefinition(HeaderText = "Exchange Last Activity Date", IsVisibleByDefault = false, MinWidth = 170)]
        [TypeScriptIsNullable]
        public DateTime? ExchangeLastActivityDate { get; set; }

        [ActivityColumnDefinition(HeaderText = "Teams Activity", MinWidth = 100, Position = 8, Tooltip = "Based on the last date when a team member posted or replied to a message in a channel.")]
        [TypeScriptIsNullable]
        public ActivityTypeEnum? IsTeamsUsed { get; set; }

        [DateColumnDefinition(HeaderText = "Teams Last Activity Date", IsVisibleByDefault = false, MinWidth = 170)]
        [TypeScriptIsNullable]
        public DateTime? TeamsLastActivityDate { get; set; }

        [ActivityColumnDefinition(HeaderText = "Yammer Activity", MinWidth = 100, Position = 10, Tooltip = "Based on the last date when a group member read, posted, or liked a message in a conversation.")]
        [TypeScriptIsNullable]
        public ActivityTypeEnum? IsYammerUsed { get; set; }

        [DateColumnDefinition(HeaderText = "Yammer Last Activity Date", IsVisibleByDefault = false, MinWidth = 170)]
        [TypeScriptIsNullable]
        public DateTime? YammerLastActivityDate { get; set; }

        /// <summary>
        /// Drillable list of owners at position 3, hidden by default.
        /// </summary>
        [UsersListColumnDefinition(HeaderText = "Owner(s)", Position = 3, MinWidth = 200, IsListColumn = true,
           HasListCustomTooltip = true, IsDrillable = true, IsVisibleByDefault = false)]
        public List<BaseUserViewModel> Owners { get; set; }

        [JsonIgnore]
        [TypeScriptIgnore]
        public bool IsActive => new List<ActivityTypeEnum?>() { IsExchangeUsed, IsSharePointUsed, IsYammerUsed, IsTeamsUsed }.Any(v => v == ActivityTypeEnum.Active);

        /// <summary>
        /// Enum site type kept alongside the Type string, which is the column actually displayed
        /// under Site Type.
        /// </summary>
        public SiteTypeEnum SiteType { get; set; }

        [ColumnDefinition(HeaderText = "Site Type", Position = 2, IsVisibleByDefault = false, MinWidth = 100)]
        public string Type { get; set; }

        /// <summary>
        /// Ignored for TypeScript only; without JsonIgnore, Newtonsoft still writes it into the
        /// JSON.
        /// </summary>
        [TypeScriptIgnore]
        public DateTime? KeepUntilDate { get; set; }

        /// <summary>
        /// Marked IsPrintable = false. The export-only string below repeats the same header and
        /// minimum width so the setting also appears in exports.
        /// </summary>
        [LifecycleManagementMonitoringColumnDefinition(HeaderText = "Lifecycle Management", MinWidth = 205, IsVisibleByDefault = true,
           Tooltip = "MivaVex Point keeps track of activity for the selected resources and notifies their owners to decide whether to keep, archive or delete them.",
           IsPrintable = false)]
        public bool IsLifecycleManagementEnabled { get; set; }

        /// <summary>
        /// For exporting only. Returns string instead of bool.
        /// </summary>
        [ExportOnlyColumnDefinition(HeaderText = "Lifecycle Management", MinWidth = 205)]
        [JsonIgnore]
        public string IsLifecycleManagementEnabledExport => IsLifecycleManagementEnabled ? "Monitored" : "Not monitored";

    }
}
