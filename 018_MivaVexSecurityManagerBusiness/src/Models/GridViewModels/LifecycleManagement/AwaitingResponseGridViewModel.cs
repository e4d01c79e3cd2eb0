/*
 * Describes one row of a grid of sites awaiting an owner response, plus a small companion type
 * that carries a grid-level count. Dates and status appear twice. Typed properties serve the
 * non-printable on-screen columns, and text-only export columns built from them are kept out of
 * JSON, so screen and export each get their own form. EntityType is fixed to Group for every row.
 */
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.LifecycleManagement
{
    [TypeScript]
    public class AwaitingResponseGridViewModel : GridRowData, ISiteIconFormatter
    {
        #region PROPERTIES

        [DrillColumnDefinition(LinkTargetTypeEnum.Drilldown, MinWidth = 200)]
        public override string Name { get; set; }

        public override EntityTypeEnum EntityType
        {
            get { return EntityTypeEnum.Group; }
        }

        public SiteTypeEnum SiteType { get; set; }

        /// <summary>
        /// A list column of users, with a custom tooltip and drillable entries, placed at Position
        /// 3.
        /// </summary>
        [UsersListColumnDefinition(HeaderText = "Owner(s)", Position = 3,
            MinWidth = 200, IsListColumn = true, HasListCustomTooltip = true,
            IsDrillable = true)]
        public List<BaseUserViewModel> Owners { get; set; }

        [UnresolvedStatusColumnDefinition(MinWidth = 200, HeaderText = "Status", IsPrintable = false)]
        public virtual AwaitingResponseStatusEnum AwaitingResponseStatus { get; set; }

        [DateColumnDefinition(DateOnly = true, MinWidth = 110, IsPrintable = false)]
        public DateTime RequestDate { get; set; }

        [DateColumnDefinition(DateOnly = true, MinWidth = 110, IsPrintable = false)]
        public DateTime DueDate { get; set; }

        [ColumnDefinition(MinWidth = 150)]
        public string DaysSinceLastActivity { get; set; }

        [ByteSizeColumnDefinition(Width = 120, MinWidth = 120)]
        public double? StorageUsed { get; set; }

        public SiteStateEnum State { get; set; }

        public int? GroupDatabaseId { get; set; }

        [ExportOnlyColumnDefinition(MinWidth = 110, HeaderText = "Request Date")]
        [JsonIgnore]
        public string RequestDateExport
        {
            get
            {
                // "d" is the standard short date pattern in the current culture, so the exported
                // text drops the time of day and its layout varies with the culture.
                return RequestDate.ToString("d");
            }
        }

        [ExportOnlyColumnDefinition(MinWidth = 110, HeaderText = "Due Date")]
        [JsonIgnore]
        public string DueDateExport
        {
            get
            {
                return DueDate.ToString("d");
            }
        }

        [ExportOnlyColumnDefinition(MinWidth = 200, HeaderText = "Status", ExportPosition = 3)]
        [JsonIgnore]
        public virtual string AwaitingResponseStatusExport
        {
            get
            {
                // Maps each known status to its export label, and any other value falls through to
                // an empty string. The getter is virtual so that a derived row, such as the
                // history row, can replace the label.
                switch (AwaitingResponseStatus)
                {
                    case AwaitingResponseStatusEnum.Orphaned:
                        return "Orphaned";

                    case AwaitingResponseStatusEnum.Active:
                        return "Awaiting Response";

                    case AwaitingResponseStatusEnum.Overdue:
                        return "Awaiting Response (Overdue)";
                    default:
                        return "";
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// A separate type holding a single count, so that value is kept apart from the per-row
    /// properties.
    /// </summary>
    [TypeScript]
    public class AwaitingResponseGridViewModelAdditionalData
    {
        #region PROPERTIES

        public int RequireAttentionCount { get; set; }

        #endregion
    }
}
