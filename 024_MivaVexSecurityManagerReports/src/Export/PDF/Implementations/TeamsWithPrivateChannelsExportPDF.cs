/*
 * Builds PDF table cells for the teams-with-private-channels report. For private-channel rows, the
 * DatabaseId column shows its value followed by a private-channel icon; every other cell goes to
 * the ExportPDF base handling.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Reports.Export.PDF.HtmlHelpers;
using MivaVex.SecurityManager.Reports.Export.Utils;
using System;

namespace MivaVex.SecurityManager.Reports.Export.PDF.Implementations
{
    internal class TeamsWithPrivateChannelsExportPDF : ExportPDF
    {
        public TeamsWithPrivateChannelsExportPDF(ExportDataSet exportData, int maxRowCount) : base(exportData, maxRowCount)
        {
        }

        protected override void addCell(HtmlRow row, SecurityManager.Base.Reports.ColumnDefinition column, SecurityManager.Base.BaseModels.BaseGridModels.GridRowData rowData)
        {
            var item = rowData as TeamsWithPrivateChannelsViewModel;
            // All three tests must pass. Rows of another type, rows of another entity type, and
            // columns whose DataField differs from DatabaseId beyond letter case take the base
            // path.
            if (item != null && item.EntityType == EntityTypeEnum.PrivateChannel && string.Compare(column.DataField, "DatabaseId", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The column is matched on DataField, but its value is fetched by DisplayValue.
                // The return below keeps the base from adding a second cell.
                var val = this.getValue(column.DisplayValue, rowData);

                row.AddContentWithIconOnEnd(new HtmlRowContentWithIcon()
                {
                    Content = val.ToString(),
                    Icon = HtmlIconsEnum.PrivateChannel,
                    IconClassName = HtmlIconsEnum.PrivateChannel.GetDescription(),
                });

                return;
            }

            base.addCell(row, column, rowData);
        }
    }
}
