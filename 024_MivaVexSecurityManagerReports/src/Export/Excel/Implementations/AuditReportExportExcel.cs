/*
 * Writes audit data to a spreadsheet in which each audit row is followed by one detail row per
 * entry in its Fields collection. getDataSource flattens the base data: each IAuditRow is yielded,
 * then an AuditRowDetailsDTO for each of its key/value pairs, while other objects pass through
 * unchanged. getSpreadSheetEnumerator then maps that flat sequence to rows. A captured flag
 * inserts a "Details"/"Value" header row before the first detail row after each master row. Master
 * rows start collapsed, and header and detail rows are hidden and not marked as master, so the
 * rows must be consumed in order.
 */
using MivaVex.SecurityManager.Base.DTO.Audit;
using MivaVex.SecurityManager.Base.Interfaces.Audit;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Reports.Export;
using MivaVex.SecurityManager.Reports.Export.Utils;
using MivaVex.XCellKit;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Reports.Export.Excel.Implementations
{
    public class AuditReportExportExcel : ExportExcel
    {
        public AuditReportExportExcel(ExportDataSet exportData, int maxRowCount) : base(exportData, maxRowCount) { }


        protected override IEnumerable<object> getDataSource()
        {
            // Objects that are not IAuditRow are yielded unchanged at the end of the loop.
            foreach (object obj in base.getDataSource())
            {
                IAuditRow auditData = obj as IAuditRow;

                if (auditData != null)
                {
                    yield return obj;

                    foreach (KeyValuePair<string, object> detPair in auditData.Fields)
                    {
                        // The field key is stored as PropertyName, but createDetailsRow writes
                        // PropertyDisplayName.
                        AuditRowDetailsDTO detailsData = new AuditRowDetailsDTO() { PropertyName = detPair.Key, Value = detPair.Value };
                        yield return detailsData;
                    }

                    // Skips the final yield so an audit row is not emitted a second time.
                    continue;
                }

                yield return obj;
            }
        }

        protected override IEnumerator<SpreadsheetRow> getSpreadSheetEnumerator(IEnumerable<object> gridData, List<ColumnDefinition> columns)
        {
            // Captured by the lambda, so it keeps its value across rows. Each master row sets it,
            // and the first following detail row clears it. For A, d1, d2, B, d3 the output is A,
            // header, d1, d2, B, header, d3. An audit row with no fields gets no header.
            bool addDetailsHeader = false;

            return gridData.SelectMany((row) =>
            {
                List<SpreadsheetRow> returnRowsList = new List<SpreadsheetRow>();

                AuditRowDetailsDTO detailsData = row as AuditRowDetailsDTO;

                if (detailsData != null)
                {
                    if (addDetailsHeader)
                    {
                        returnRowsList.Add(createDetailsHeaderRow());
                        addDetailsHeader = false;
                    }

                    returnRowsList.Add(createDetailsRow(detailsData));
                    return returnRowsList;
                }

                // Every item that is not a detail DTO must be a GridRowData, because this direct
                // cast throws InvalidCastException otherwise.
                SpreadsheetRow headerRow = createTableRow((SecurityManager.Base.BaseModels.BaseGridModels.GridRowData)row, columns);
                headerRow.IsExpanded = false;
                addDetailsHeader = true;

                returnRowsList.Add(headerRow);
                return returnRowsList;
            }).GetEnumerator();
        }

        private SpreadsheetRow createDetailsHeaderRow()
        {
            SpreadsheetRow headerRow = new SpreadsheetRow();
            // An empty leading cell shifts the detail header into the second column.
            headerRow.AddCell(new SpreadsheetCell());

            headerRow.AddCell(new SpreadsheetCell()
            {
                Value = "Details",
                BackgroundColor = ExportConstants.DetailTableHeaderColor,
                ForegroundColor = System.Drawing.Color.White,
                Font = ExportConstants.DetailHeaderFont,
                ParticipatesInAutoWidthColumnCalculation = false
            });

            headerRow.AddCell(new SpreadsheetCell()
            {
                Value = "Value",
                ForegroundColor = System.Drawing.Color.Black,
                Font = ExportConstants.DetailHeaderFont,
                ParticipatesInAutoWidthColumnCalculation = false
            });

            // Hidden and non-master, the same as the detail rows it labels.
            headerRow.IsVisible = false;
            headerRow.IsMaster = false;

            return headerRow;
        }

        private SpreadsheetRow createDetailsRow(AuditRowDetailsDTO detailsData)
        {
            SpreadsheetRow headerRow = new SpreadsheetRow();
            // An empty first cell places the key in the second column, under the "Details" header.
            headerRow.AddCell(new SpreadsheetCell());

            SpreadsheetCell outlineDecoratedCell = new SpreadsheetCell()
            {
                Value = detailsData.PropertyDisplayName,
                BackgroundColor = ExportConstants.DetailKeyCellColor,
                ParticipatesInAutoWidthColumnCalculation = false
            };

            // createDefaultCell formats the raw field value, and auto-width is turned off for it
            // just as for the key cell.
            SpreadsheetCell valueCell = createDefaultCell(detailsData.Value);
            valueCell.ParticipatesInAutoWidthColumnCalculation = false;

            headerRow.AddCell(outlineDecoratedCell);
            headerRow.AddCell(valueCell);

            headerRow.IsVisible = false;
            headerRow.IsMaster = false;

            return headerRow;
        }

    }
}
