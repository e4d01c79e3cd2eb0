/*
 * Base grid row for alert history details: who performed the action, their username and id, when
 * it happened, the IP address and the details text. Column attributes give the performer columns
 * positions 1 to 3 and give IpAddress and Details positions 1000 and 1001.
 */
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using System;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.Alerts.AlertHistoryDetails
{
    [TypeScript]
    public abstract class AlertHistoryDetailsGridViewModelBase : GridRowData
    {
        //When exporting two columns are mapped to the same field - Name (which is defined in the base) and PerformedBy. Therefore we ignore Name column
        [JsonIgnore]
        public override string Name { get; set; }


        [DrillToLinkedColumnDefinition(nameof(PerformedById), EntityTypeEnum.User, Position = 1, HasIcon = false, Width = 250)]
        public string PerformedBy { get; set; }

        [ColumnChooserColumnDefinition(Position = 2, HeaderText = "Performed By Username")]
        public string PerformedByUsername { get; set; }

        /// <summary>
        /// Named as the linked id by the PerformedBy column definition. It is nullable, so a row
        /// can carry a performer name without an id.
        /// </summary>
        [TypeScriptIsNullable]
        public int? PerformedById { get; set; }

        [DateColumnDefinition(Position = 3, Width = 170)]
        public DateTime PerformedOn { get; set; }

        /// <summary>
        /// Virtual; TeamAlertHistoryDetailsGridViewModel overrides it to replace this column
        /// definition with ExcludedColumnDefinition.
        /// </summary>
        [ColumnDefinition(Position = 1000, Width = 170, HeaderText = "IP Address")]
        public virtual string IpAddress { get; set; }

        [ColumnDefinition(Position = 1001, MinWidth = 450)]
        public string Details { get; set; }

    }
}
