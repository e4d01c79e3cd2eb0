/*
 * Exports a tree without its top level. Entries with ExportLevel 0 are dropped and the rest are
 * unwrapped to their Node for the base writer. For example, levels 0, 1, 2 export only the last
 * two nodes.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Reports.Export.Utils;
using MivaVex.XCellKit;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Reports.Export.Excel.Implementations
{
    public class ShallowTreeReportExportExcel : ExportExcel
    {
        public ShallowTreeReportExportExcel(ExportDataSet exportData, int maxRowCount) : base(exportData, maxRowCount) { }

        protected override IEnumerable<object> getDataSource()
        {
            return base.getDataSource().Cast<TreeExportEntry>().Where((treeEntry) => { return treeEntry.ExportLevel > 0; }).Select(treeNode => treeNode.Node);
        }
    }
}
