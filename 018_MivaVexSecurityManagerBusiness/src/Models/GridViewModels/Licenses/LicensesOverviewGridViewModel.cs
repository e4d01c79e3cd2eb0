/*
 * Describes one row of the license overview grid. Only the counts (TotalLicenses,
 * AssignedLicenses, InactiveLicenses) and the nullable PricePerUser are stored. The unassigned
 * count and all four cost columns are recomputed on every read through MicrosoftLicenseUtilities,
 * so setting the inputs is enough to fill them. UnassignedLicensesCost chains two derivations,
 * since its count itself comes from the total and assigned counts.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Business.Utilities;
using System;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.Licenses
{
    [TypeScript]
    public class LicensesOverviewGridViewModel : GridRowData
    {
        #region PROPERTIES

        public string ID { get; set; }

        public Guid SkuID { get; set; }

        [ColumnDefinition(HeaderText = "License", MinWidth = 100, Width = 200)]
        public override string Name { get; set; }

        [ColumnChooserColumnDefinition(HeaderText = "SKU Part Number", MinWidth = 100, Width = 130)]
        public string SkuPartNumber { get; set; }

        [ColumnChooserColumnDefinition(HeaderText = "Status", MinWidth = 100, Width = 100)]
        public string LicenseStatus { get; set; }

        /// <summary>
        /// When no unit cost is known, the column shows the attribute's EmptyValueText "N/A". All
        /// four cost getters below pass this same nullable value to CalculateCost.
        /// </summary>
        [TypeScriptIsNullable]
        [CurrencyColumnDefinition(false, HeaderText = "Unit Cost", MinWidth = 100, Width = 120, Tooltip = "Monthly price per user", EmptyValueText = "N/A")]
        public double? PricePerUser { get; set; }

        [ColumnDefinition(HeaderText = "Purchased Licenses", MinWidth = 100, Width = 130)]
        public int TotalLicenses { get; set; }

        [TypeScriptIsNullable]
        [CurrencyColumnDefinition(true, MinWidth = 120, Width = 120)]
        public double? TotalCost { get
            {
                return MicrosoftLicenseUtilities.CalculateCost(TotalLicenses, PricePerUser);
            } }

        [ColumnDefinition(MinWidth = 100, Width = 140)]
        public int AssignedLicenses { get; set; }

        [TypeScriptIsNullable]
        [CurrencyColumnDefinition(true, MinWidth = 100, Width = 180)]
        public double? AssignedLicensesCost
        {
            get
            {
                return MicrosoftLicenseUtilities.CalculateCost(AssignedLicenses, PricePerUser);
            }
        }

        [ColumnDefinition(MinWidth = 100, Width = 150)]
        public int UnassignedLicenses
        {
            get
            {
                // The helper receives the total first and the assigned count second, for example
                // 50 and 42 for 50 purchased and 42 assigned licenses.
                return MicrosoftLicenseUtilities.GetUnassignedLicensesCount(TotalLicenses, AssignedLicenses);
            }
        }

        [TypeScriptIsNullable]
        [CurrencyColumnDefinition(true, HeaderText = "Potential Savings (Unassigned)", MinWidth = 100, Width = 210)]
        public double? UnassignedLicensesCost
        {
            get
            {
                // Reading this recomputes UnassignedLicenses first and then prices that count, so
                // it tracks changes to either TotalLicenses or AssignedLicenses.
                return MicrosoftLicenseUtilities.CalculateCost(UnassignedLicenses, PricePerUser);
            }
        }

        [ColumnDefinition(MinWidth = 100, Width = 155, Tooltip = "Licenses assigned to inactive, blocked, or deleted users")]
        public int InactiveLicenses { get; set; }

        [TypeScriptIsNullable]
        [CurrencyColumnDefinition(true, HeaderText = "Potential Savings (Inactive)", MinWidth = 100, Width = 190)]
        public double? InactiveLicensesCost { get
            {
                return MicrosoftLicenseUtilities.CalculateCost(InactiveLicenses, PricePerUser);
            } }

        #endregion
    }
}
