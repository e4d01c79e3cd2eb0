/*
 * One row per provisioning template. The workspace label and the "Applied To" text are computed
 * from ResourceType and AppliedToCount. Creator links resolve through CreatedByPrincipalId, and
 * the inline Actions list fills the "Manage" column. EntityType is Provisioning on every row.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.Provisioning
{
    [TypeScript]
    public class ProvisioningTemplatesGridViewModel : GridRowData, IResourceTypeFormatter
    {
        public override EntityTypeEnum EntityType => EntityTypeEnum.Provisioning;
        public ResourceTypeEnum ResourceType { get; set; }
        
        [IconOnlyColumnDefinition(Width = 300, MinWidth = 300)]
        public override string Name { get; set; }

        /// <summary>
        /// Derived from ResourceType, so the workspace column always matches the resource-type
        /// icon.
        /// </summary>
        [ColumnDefinition(Width = 200, MinWidth = 200)]
        public string Workspace => ResourceType.GetDescription();
        
        [DateColumnDefinition(MinWidth = 140)]
        public DateTime CreatedOn { get; set; }
        
        /// <summary>
        /// Links through CreatedByPrincipalId to the user entity in a modal, with no icon.
        /// </summary>
        [DrillToLinkedColumnDefinition(nameof(CreatedByPrincipalId), EntityTypeEnum.User,
            LinkTargetTypeEnum.Modal, HasIcon = false)]
        public string CreatedBy { get; set; }
        
        /// <summary>
        /// For example, an AppliedToCount of 3 gives "3 workload(s)", and 0 gives "0 workload(s)".
        /// </summary>
        [ColumnDefinition(HeaderText="Applied To")]
        public string AppliedTo => $"{AppliedToCount} workload(s)";
        
        public int AppliedToCount { get; set; }
        
        /// <summary>
        /// Overrides the inherited action list so it renders as an inline column headed "Manage".
        /// </summary>
        [InlineActionColumnDefinition(HeaderText = "Manage", Width = 100, MinWidth = 100)]
        public override List<string> Actions { get; set; }

        public int CreatedByPrincipalId { get; set; }
    }
}
