/*
 * Base row for license-distribution grids, holding license counts and costs. The department and
 * usage-location grids derive from it and only override Name to set their grouping column.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using System;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.Licenses
{
    [TypeScript]
    public class LicensesDistributionBaseGridViewModel : GridRowData
    {
        #region PROPERTIES

        [ColumnDefinition(MinWidth = 200)]
        public string License { get; set; }

        [ColumnChooserColumnDefinition(HeaderText = "SKU ID", MinWidth = 150)]
        public Guid SkuID { get; set; }

        [ColumnDefinition(MinWidth = 100, Width = 300)]
        public int AssignedLicenses { get; set; }

        /// <summary>
        /// The cost is nullable so a row can carry counts without a known price; it is stored as
        /// set and not derived from AssignedLicenses here.
        /// </summary>
        [TypeScriptIsNullable]
        [CurrencyColumnDefinition(true, HeaderText = "Assigned Licenses Cost", MinWidth = 150, Width = 300)]
        public double? LicensesCost { get; set; }
        /// <summary>
        /// A bare ColumnDefinition with no header or width, so this column takes the attribute's
        /// defaults.
        /// </summary>
        [ColumnDefinition]
        public int InactiveLicenses { get; set; }

        /// <summary>
        /// Like LicensesCost, this value is stored as given and is not computed from
        /// InactiveLicenses within this class.
        /// </summary>
        [TypeScriptIsNullable]
        [CurrencyColumnDefinition(true, HeaderText = "Possible Savings (Inactive)", MinWidth = 100, Width = 190)]
        public double? InactiveLicensesCost { get; set; }

        #endregion
    }
}
