/*
 * Distribution row grouped by usage location: the only change from the base row is that Name is
 * overridden to carry the "Usage Location" header with GroupIndex 0.
 */
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.Licenses
{
    [TypeScript]
    public class UsageLocationLicensesDistributionGridViewModel : LicensesDistributionBaseGridViewModel
    {
        #region PROPERTIES

        [ColumnDefinition(HeaderText = "Usage Location", GroupIndex = 0, MinWidth = 200)]
        public override string Name { get; set; }
        #endregion
    }
}
