/*
 * Exports tree nodes below the second level. Entries with ExportLevel 0 or 1 are dropped and the
 * rest are unwrapped to their Node. For example, levels 0, 1, 2, 2 export two nodes.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Reports.Export.Utils;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Reports.Export.Excel.Implementations
{
    internal class TeamsWithPrivateChannelsExportExcel : ExportExcel
    {
        public TeamsWithPrivateChannelsExportExcel(ExportDataSet exportData, int maxRowCount) : base(exportData, maxRowCount) { }

        protected override IEnumerable<object> getDataSource()
        {
            return base.getDataSource().Cast<TreeExportEntry>().Where((treeEntry) => { return treeEntry.ExportLevel > 1; }).Select(treeNode => treeNode.Node);
        }
    }
}
