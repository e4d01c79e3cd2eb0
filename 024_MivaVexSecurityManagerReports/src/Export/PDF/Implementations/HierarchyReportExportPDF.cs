/*
 * Builds PDF table cells for hierarchy report rows. A column becomes a true boolean cell when the
 * row's dynamic permissions include that column's display value; every other cell is left to the
 * shared ExportPDF logic.
 */
namespace MivaVex.SecurityManager.Reports.Export.PDF.Implementations
{
    using MivaVex.SecurityManager.Business.Models.TreeViewModels.HierarchyTreeViewModels;
    using MivaVex.SecurityManager.Reports.Export.PDF.HtmlHelpers;
    using MivaVex.SecurityManager.Reports.Export.Utils;

    public class HierarchyReportExportPDF : ExportPDF
    {
        public HierarchyReportExportPDF(ExportDataSet exportData, int maxRowCount)
            : base(exportData, maxRowCount)
        {
        }

        protected override void addCell(HtmlRow row, SecurityManager.Base.Reports.ColumnDefinition column, SecurityManager.Base.BaseModels.BaseGridModels.GridRowData rowData)
        {
            var fieldName = column.DisplayValue;
            if (rowData is PrincipalHierarchyTreeViewModel item)
            {
                // A null DynamicPermissions gives null, which is not equal to true, so such rows
                // fall through to the base cell.
                if (item.DynamicPermissions?.ContainsKey(fieldName) == true)
                {
                    row.AddBooleanCell(true);
                    return;
                }
            }

            base.addCell(row, column, rowData);
        }
    }
}
