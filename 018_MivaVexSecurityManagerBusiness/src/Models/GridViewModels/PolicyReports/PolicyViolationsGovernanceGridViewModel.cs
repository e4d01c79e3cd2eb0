/*
 * One row per policy type in a governance summary: a policy-type label, the count of impacted
 * resources, and a fixed "View" details cell. Name is computed from PolicyType, so setting
 * PolicyType is enough to label the row.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using System;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.PolicyReports
{
    public class PolicyViolationsGovernanceGridViewModel : GridRowData, IPolicyIconFormatter
    {
        /// <summary>
        /// Read-only override, so Name cannot be assigned. It always reflects PolicyType, with
        /// WithExtras turned off for this column.
        /// </summary>
        [PolicyColumnDefinition(HeaderText = "Policy Type", WithExtras = false)]
        public override string Name => getPolicyTypeLabel(this.PolicyType);
        
        [ColumnDefinition(MinWidth = 150, Width = 150)]
        public int ImpactedResources { get; set; }

        /// <summary>
        /// Constant text. The details column attribute turns it into the entry point for the row.
        /// </summary>
        [PolicyViolationDetailsColumnDefinition(MinWidth = 85, Width = 85)]
        public string Details => "View";
        
        public PolicyTypeEnum PolicyType { get; set; }
        
        /// <summary>
        /// OrphanedGroupsAndTeams gets " (Tenant-Wide)" appended to its description. Every other
        /// type returns its description unchanged.
        /// </summary>
        private string getPolicyTypeLabel(PolicyTypeEnum policyType)
        {
            
            if(policyType == PolicyTypeEnum.OrphanedGroupsAndTeams)
            {
                return policyType.GetDescription() + " (Tenant-Wide)";
            }
            return policyType.GetDescription();
        }
    }
}
