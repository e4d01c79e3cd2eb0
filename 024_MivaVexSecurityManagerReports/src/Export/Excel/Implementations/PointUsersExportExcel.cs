/*
 * Exports only the leaf point-user nodes of a tree export. getDataSource casts every base item to
 * TreeExportEntry, which throws if an item is something else, and yields the entry's node only
 * when it is a PointUsersTreeViewModel with HasChildren false. Parent nodes and nodes of other
 * types are dropped.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.ManageAccess;
using MivaVex.SecurityManager.Reports.Export;
using MivaVex.SecurityManager.Reports.Export.Utils;
using MivaVex.XCellKit;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Reports.Export.Excel.Implementations
{
    public class PointUsersExportExcel : ExportExcel
    {
        public PointUsersExportExcel(ExportDataSet exportData, int maxRowCount) : base(exportData, maxRowCount) { }

        protected override IEnumerable<object> getDataSource()
        {
            foreach (TreeExportEntry existingEntry in base.getDataSource().Cast<TreeExportEntry>())
            {
                if (existingEntry.Node is PointUsersTreeViewModel pointUserNode && pointUserNode.HasChildren == false)
                {
                    yield return pointUserNode;
                }
            }
        }
    }
}
