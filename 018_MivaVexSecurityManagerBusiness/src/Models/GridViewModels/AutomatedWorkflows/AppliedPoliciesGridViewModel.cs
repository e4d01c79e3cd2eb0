/*
 * Describes the base grid row for policies applied in automated workflows. PolicyType drives two
 * derived columns, PolicyTypeTitle and AppliedTo. A subclass that overrides PolicyType therefore
 * changes both without setting them, as the permissions review subclass does.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Utilities;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.AutomatedWorkflows {

    [TypeScript]
    public class AppliedPoliciesGridViewModel : GridRowData, IPolicyIconFormatter {
        public override EntityTypeEnum EntityType {
            get {
                return EntityTypeEnum.AutomatedWorkflows;
            }
        }

        /// <summary>
        /// Virtual so subclasses can pin a constant type in place of the stored value.
        /// </summary>
        public virtual PolicyTypeEnum PolicyType { get; set; }

        [Base.Reports.ColumnDefinitionAttributes.PolicyColumnDefinition(HeaderText = "Policy Name", MinWidth = 300)]
        public override string Name { get; set; }

        /// <summary>
        /// Computed from PolicyType on each read and has no setter.
        /// </summary>
        [ColumnDefinition(HeaderText = "Policy Type", MinWidth = 300)]
        public string PolicyTypeTitle {
            get {
                return PolicyType.GetDescription();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating how many sites or users this policy is applied to
        /// </summary>
        public int AppliedToCount { get; set; }

        /// <summary>
        /// A privacy sync policy shows "N/A". Any other policy shows the count with a suffix: for
        /// example, AppliedToCount 12 yields "12 resources".
        /// </summary>
        [ColumnDefinition(Width = 200, MinWidth = 200)]
        public string AppliedTo {
            get {
                if (PolicyType == PolicyTypeEnum.PrivacySyncPolicy) {
                    return "N/A";
                }
                else {
                    return $"{AppliedToCount} resources";
                }
            }
        }

        /// <summary>
        /// Uses the activity boolean formatter, so the column shows a status rather than a raw true
        /// or false.
        /// </summary>
        [ActivityBooleanFormatter(HeaderText = "Policy Status", MinWidth = 200, Width = 200)]
        public bool Enabled { get; set; }

        [Base.Reports.ColumnDefinitionAttributes.InlineActionColumnDefinition(HeaderText = "Manage", Width = 100, MinWidth = 100)]
        public override List<string> Actions { get; set; }
    }
}
