/*
 * Pairs a tree node with its depth, which ExportPDF turns into row indentation.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;

namespace MivaVex.SecurityManager.Reports.Export.Utils
{
    public class TreeExportEntry
    {
        public TreeListData Node { get; set; }
        public int ExportLevel { get; set; }
    }
}
