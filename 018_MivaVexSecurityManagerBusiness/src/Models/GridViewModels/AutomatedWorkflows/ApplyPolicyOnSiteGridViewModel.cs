/*
 * Reuses the site overview row for the apply-policy-on-site grid. The overrides change only column
 * attributes, not data. Position 0 to 4 fixes the order of Name, Privacy, URL, PoliciesApplied and
 * Sharing Settings. Primary Admin, LastModified and StorageUsed are hidden by default.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.AutomatedWorkflows {

    [TypeScript]
    public class ApplyPolicyOnSiteGridViewModel : SiteOverviewGridViewModel {
        /// <summary>
        /// Opens the site in a dialog when clicked and is pinned as the first column.
        /// </summary>
        [DrillColumnDefinition(linkTargetType: LinkTargetTypeEnum.Dialog, MinWidth = 200, Width = 200, Position = 0)]
        public override string Name { get; set; }

        [ColumnDefinition(Width = 100, MinWidth = 100, Position = 1)]
        public override string Privacy { get; set; }

        /// <summary>
        /// The link address comes from the Url property named by string, while the cell text is
        /// RelativeUrl. IsPrintable = false drops it from print.
        /// </summary>
        [ExternalLinkColumnDefinition("Url", HeaderText = "URL", IsPrintable = false, Position = 2, MinWidth = 250)]
        public override string RelativeUrl { get; set; }

        [ColumnDefinition(HeaderText = "Primary Admin", MinWidth = 200, IsVisibleByDefault = false)]
        public override string SiteOwnerName { get; set; }

        /// <summary>
        /// Returns the base value unchanged. The override exists only to carry the apply-policy
        /// column attribute.
        /// </summary>
        [ApplyPolicyOnSiteColumnDefinition(MinWidth = 230, Width = 230, Position = 3)]
        public override IEnumerable<string> PoliciesApplied {
            get => base.PoliciesApplied;
        }

        [ColumnDefinition(HeaderText = "Sharing Settings", MinWidth = 230, Width = 230, Position = 4)]
        public override string ExternalSharingState { get; set; }

        [DateColumnDefinition(MinWidth = 170, IsVisibleByDefault = false)]
        [TypeScriptIsNullable]
        public override DateTime? LastModified { get; set; }

        /// <summary>
        /// Formatted as a byte size. Nullable, so a site without a storage value shows an empty
        /// cell.
        /// </summary>
        [ByteSizeColumnDefinition(Width = 120, MinWidth = 120, IsVisibleByDefault = false)]
        [TypeScriptIsNullable]
        public override double? StorageUsed { get; set; }
    }
}
