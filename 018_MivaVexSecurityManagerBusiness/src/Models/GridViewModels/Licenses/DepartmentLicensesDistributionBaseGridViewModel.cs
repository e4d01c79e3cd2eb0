/*
 * Distribution row grouped by department: the only change from the base row is that Name is
 * overridden to carry the "Department" header with GroupIndex 0.
 */
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.Licenses
{
    [TypeScript]
    public class DepartmentLicensesDistributionBaseGridViewModel : LicensesDistributionBaseGridViewModel
    {
        #region PROPERTIES

        [ColumnDefinition(HeaderText = "Department", GroupIndex = 0, MinWidth = 200)]
        public override string Name { get; set; }
        #endregion
    }
}
