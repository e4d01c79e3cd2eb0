/*
 * Describes one row of the approval policies grid. EntityType is fixed, Name is an icon column,
 * the stage count is a plain column, and Actions feeds the inline "Manage" column.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System.Collections.Generic;
using ColumnDefinitionAttributes = MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.Approvals {

    [TypeScript]
    public class ApprovalPoliciesGridViewModel : GridRowData {
        /// <summary>
        /// Constant for every row, so the grid's entity handling never depends on row data.
        /// </summary>
        public override EntityTypeEnum EntityType {
            get {
                return EntityTypeEnum.ApprovalPolicies;
            }
        }

        [ColumnDefinitionAttributes.IconOnlyColumnDefinition(Width = 300, MinWidth = 300)]
        public override string Name { get; set; }

        [ColumnDefinition]
        public int NumberOfApprovalStages { get; set; }

        /// <summary>
        /// Uses the Base inline action attribute, so the column header reads "Manage" and shows the
        /// row's action list.
        /// </summary>
        [Base.Reports.ColumnDefinitionAttributes.InlineActionColumnDefinition(HeaderText = "Manage", Width = 100, MinWidth = 100)]
        public override List<string> Actions { get; set; }
    }
}
