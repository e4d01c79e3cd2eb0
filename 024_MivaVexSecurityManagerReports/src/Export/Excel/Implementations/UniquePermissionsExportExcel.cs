using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Reports.Export.Utils;
using MivaVex.XCellKit;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Reports.Export.Excel.Implementations
{
    public class UniquePermissionsExportExcel : ExportExcel
    {
        public UniquePermissionsExportExcel(ExportDataSet exportData, int maxRowCount) : base(exportData, maxRowCount) { }

        /// <summary>
        /// Every node must be a UniquePermissionsTreeViewModel, or the Cast throws. Transparent
        /// items are removed before sorting. OrderBy/ThenBy are stable, so items with equal Url and
        /// Name keep their tree order.
        /// </summary>
        protected override IEnumerable<object> getDataSource()
        {
            //Filter transparent elements
            return base.getDataSource().
                        Cast<TreeExportEntry>().
                        Select(node => node.Node).
                        Cast<UniquePermissionsTreeViewModel>().
                        Where((UniquePermissionsTreeViewModel spObject) =>
                        {
                            return spObject.ShouldItemBeTransparent == false;
                        }).
                        OrderBy((UniquePermissionsTreeViewModel spObject) => { return spObject.Url; })//Explicitely order by URL, to make sure the List and all descendant Items are listed in alphabetical order
                        .ThenBy((UniquePermissionsTreeViewModel spObject) => { return spObject.Name; }); //Order by name inside the same URL
        }

    }
}
