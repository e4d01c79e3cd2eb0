/*
 * Writes report grid data into an Excel workbook, or, for a report that cannot be shown, a sheet
 * holding only the header and a status line. createWorksheet builds the sheet top-down: title,
 * description, a blank row, a throttling-message row, then a table whose rows are supplied on
 * demand through the table's row-request event instead of being built up front. The sheet and the
 * index of the throttling shared string are kept in fields so that this event handler can reach
 * them. createCell picks a cell builder from the column definition's type, and most builders end
 * in createDefaultCell.
 */
using System;
using System.Drawing;
using System.IO;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Reports.Export;
using MivaVex.SecurityManager.Reports.Properties;
using System.Collections.Generic;


using MivaVex.XCellKit;

using System.Linq;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Reports.Export.Utils;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Base.Enums.Tasks;

namespace MivaVex.SecurityManager.Reports.Export.Excel
{
    public class ExportExcel : BaseExport
    {
        /// <summary>
        /// Set by createWorksheet and read later by the row-request handler in createTable, so
        /// createWorksheet must run first.
        /// </summary>
        private SpreadsheetWorksheet _sheet;
        /// <summary>
        /// Index of the shared string shown in the throttling row; the handler replaces that item
        /// once the rows run out and the threshold flag is set.
        /// </summary>
        private int _throttlingRowSharedItemIndex;

        public ExportExcel(
            ExportDataSet exportData,
            int maxRowCount) : base(exportData, maxRowCount)
        {
        }

        /// <summary>
        /// The workbook holds one worksheet, and the saved output goes to the caller's stream.
        /// </summary>
        protected override void export(Stream stream, IEnumerable<dynamic> gridData, List<ColumnDefinition> columns)
        {
            var workbook = new SpreadsheetWorkbook();
            workbook.AddWorksheet(createWorksheet(gridData, columns));
            workbook.Save(stream);
        }


        /// <summary>
        /// Builds a sheet named after the report type with the usual header rows and one status
        /// line, and no table.
        /// </summary>
        protected override void exportNotOkState(Stream stream, ReportStateEnum reportState)
        {
            var workbook = new SpreadsheetWorkbook();
            var sheet = new SpreadsheetWorksheet(_exportData.ReportType.ToString());

            var headerRows = createHeaderRows();
            foreach (var headerRow in headerRows)
            {
                sheet.AddRow(headerRow);
            }

            var statusText = getStatusText(reportState);
            // Only the Unauthorized state gets a red status line; every other state uses the
            // default text color from addSingleLine.
            sheet.AddRow(reportState == ReportStateEnum.Unauthorized ? addSingleLine(statusText, foregroundColor: Color.Red) : addSingleLine(statusText));
            workbook.AddWorksheet(sheet);
            workbook.Save(stream);
        }

        /// <summary>
        /// Keeps printable columns whose PrintableFormatType flags include the Excel bit, tested
        /// with a bitwise AND so columns flagged for several formats still pass, then sorts them by
        /// ExportPosition.
        /// </summary>
        protected override List<ColumnDefinition> getColumnDefinitions()
        {
            return base.getColumnDefinitions()
                .Where(col => col.IsPrintable && ((int)col.PrintableFormatType & (int)ExportFormatTypeEnum.Excel) == (int)ExportFormatTypeEnum.Excel)
                .OrderBy(x => x.ExportPosition)
                .ToList();
        }

        protected SpreadsheetWorksheet createWorksheet(IEnumerable<dynamic> gridData, List<ColumnDefinition> columns)
        {
            // The sheet takes the report name, and column widths are capped at 50.
            _sheet = new SpreadsheetWorksheet(_exportData.HeaderData.ReportName);
            _sheet.MaxColumnWidth = 50;

            var headerRows = createHeaderRows();
            foreach (var headerRow in headerRows)
            {
                _sheet.AddRow(headerRow);
            }

            // The throttling row refers to this shared string by index and does not hold the text
            // itself. Replacing the item later changes what that row shows, even though the row
            // was added before any table row was produced.
            _throttlingRowSharedItemIndex =
                _sheet.AddSharedStringItem(new SpreadsheetSharedStringItem(
                    ""));
            var throttlingMessage = addThrottlingSharedStringRow(_throttlingRowSharedItemIndex);
            _sheet.AddRow(throttlingMessage);

            // A null table leaves a sheet with only the header and throttling rows.
            var table = createTable(gridData, columns);
            if (table == null)
            {
                return _sheet;
            }

            var firstAvailableRowIndex = _sheet.LastRowIndex;

            table.StyleName = "None";

            // The table starts in column 1, two past the sheet's LastRowIndex, which puts it below
            // the rows added above. Its header cells use the export header colors and font.
            _sheet.AddTable(
                table, 1, firstAvailableRowIndex + 2, new HeaderCellStyle()
                {
                    BackgroundColor = ExportConstants.TableHeaderBackColor,
                    ForegroundColor = ExportConstants.TableHeaderForeColor,
                    Font = ExportConstants.TableHeaderFont
                });

            return _sheet;
        }

        /// <summary>
        /// The Select is lazy, so each source row becomes a SpreadsheetRow only when the enumerator
        /// advances. A TreeExportEntry is unwrapped to its Node. Any other item is cast to
        /// GridRowData, and the cast throws if the item is neither type.
        /// </summary>
        protected virtual IEnumerator<SpreadsheetRow> getSpreadSheetEnumerator(IEnumerable<dynamic> gridData, List<ColumnDefinition> columns)
        {
            return gridData.Select(row =>
            {
                if (row is TreeExportEntry treeEntry)
                {
                    return createTableRow(treeEntry.Node, columns);
                }
                return createTableRow((GridRowData)row, columns);
            }).GetEnumerator();
        }

        /// <summary>
        /// The table is in streaming mode, so its rows come one at a time from the handler below
        /// rather than from table.Rows. The enumerator is captured by the handler and can be used
        /// up only once.
        /// </summary>
        protected SpreadsheetTable createTable(IEnumerable<dynamic> gridData, List<ColumnDefinition> columns)
        {
            var table = new SpreadsheetTable("ExportTable");
            createTableHeader(table, columns);

            var rowEnumerator = getSpreadSheetEnumerator(gridData, columns);

            table.ActivateStreamingMode();
            table.TableRowRequested += (sender, args) =>
            {
                if (rowEnumerator.MoveNext())
                {
                    args.Row = rowEnumerator.Current;
                }
                else
                {
                    // Finished tells the table that no more rows follow. Only at this point has
                    // every row been read, so the threshold flag is checked here and not before.
                    args.Finished = true;
                    if (isThresholdReached == true)
                    {
                        _sheet.ChangeSharedStringItem(_throttlingRowSharedItemIndex,
                            new SpreadsheetSharedStringItem(
                                Strings.ExportRowThresholdReached,
                                ExportConstants.ReportThrottledMessageForeColor));
                    }

                }
            };

            return table;
        }

        /// <summary>
        /// Columns and Rows are replaced with new lists. Rows stays empty because the rows are
        /// streamed.
        /// </summary>
        protected virtual void createTableHeader(SpreadsheetTable table, List<ColumnDefinition> columns)
        {
            table.Columns = new List<SpreadsheetTableColumn>();
            table.Rows = new List<SpreadsheetRow>();
            foreach (var column in columns)
            {
                if (column.IsPrintable)
                {
                    table.Columns.Add(new SpreadsheetTableColumn()
                    {
                        Name = column.ExportHeaderText
                    });
                }
            }
        }

        /// <summary>
        /// Cells follow the order of columns, so they line up with the header built from the same
        /// list.
        /// </summary>
        protected virtual SpreadsheetRow createTableRow(GridRowData rowData, List<ColumnDefinition> columns)
        {
            var row = new SpreadsheetRow();
            foreach (var column in columns)
            {
                row.AddCell(createCell(column, rowData));
            }

            return row;
        }

        /// <summary>
        /// The checks run in order and the first match wins; for example, a list column that is
        /// also a bool column becomes a list cell. ByteSizeColumnDefinition values are read as
        /// kilobytes, and both size kinds are shown in gigabytes.
        /// </summary>
        protected virtual SpreadsheetCell createCell(ColumnDefinition column, GridRowData rowData)
        {
            if (column.IsListColumn)
            {
                return createListCell(column, rowData);
            }

            if (column is ExternalLinkColumnDefinition ||
                column is EmailColumnDefinition)
            {
                return createLinkCell(column, rowData);
            }

            if (column is BoolColumnDefinition)
            {
                return createBooleanCell(column, rowData);
            }

            if (column is ActivityColumnDefinition)
            {
                return createActivityCell(column, rowData);
            }

            if (column is MegaByteSizeColumnDefinition)
            {
                return createSizeCell(column, rowData);
            }

            if (column is ByteSizeColumnDefinition)
            {
                return createSizeCellInMb(column, rowData, DataSizeUnitEnum.KiloByte);
            }

            if (column is TaskStatusColumnDefinition)
            {
                return createTaskStatusCell(rowData);
            }

            if (column is ApplyPolicyOnSiteColumnDefinition)
            {
                return createPolicyColumnDefinition(rowData);
            }

            return createDefaultCell(column, rowData);
        }

        /// <summary>
        /// Three rows: the title, the description at height 25, and an empty spacer row.
        /// </summary>
        protected virtual IEnumerable<SpreadsheetRow> createHeaderRows()
        {
            yield return addTitle(_exportData.HeaderData.ReportName);
            yield return addSingleLine(_exportData.HeaderData.ReportDescription, rowHeight: 25);
            yield return new SpreadsheetRow();
        }

        protected SpreadsheetCell createDefaultCell(ColumnDefinition column, GridRowData rowData)
        {
            var value = getValue(column.DisplayValue, rowData);
            return createDefaultCell(value);
        }

        /// <summary>
        /// Only int, float and double are marked numeric; other number types such as long or
        /// decimal keep the default data type. A UTC DateTime is converted to local time, while
        /// Local and Unspecified values pass through unchanged. A null value becomes an empty
        /// string.
        /// </summary>
        protected SpreadsheetCell createDefaultCell(object value)
        {
            SpreadsheetCell cell = new SpreadsheetCell();
            if (value is int || value is float || value is double)
            {
                cell.SpreadsheetDataType = SpreadsheetDataTypeEnum.Numeric;
            }
            else if (value is DateTime)
            {
                var dateTimeValue = (DateTime)value;
                if (dateTimeValue.Kind == DateTimeKind.Utc)
                {
                    value = dateTimeValue.ToLocalTime();
                }
            }
            cell.Value = value ?? string.Empty;

            return cell;
        }

        /// <summary>
        /// The cell holds display text only. With ExportDisplayValue set to DisplayText it shows
        /// the DisplayValue field, otherwise the DataField value; a value that is not a string
        /// turns into null and then into an empty cell.
        /// </summary>
        protected SpreadsheetCell createLinkCell(ColumnDefinition column, GridRowData rowData)
        {
            var linkValue = getValue(column.DataField, rowData) as string;
            var displayValue = column.ExportDisplayValue == ExportValueTypeEnum.DisplayText ? getValue(column.DisplayValue, rowData) as string : linkValue;

            if (column.FormatType == FormatTypeEnum.Email)
            {
                linkValue = "mailto:" + linkValue;
            }

            return createDefaultCell(displayValue);
        }

        protected SpreadsheetCell createBooleanCell(ColumnDefinition column, GridRowData rowData)
        {
            var value = getValue(column.DisplayValue, rowData);
            return createBooleanCell(column, value);
        }

        /// <summary>
        /// Only a boxed true gets a value: a centred dot, colored for activity columns or for plain
        /// booleans. False, null or a non-bool value gives an empty, unstyled cell.
        /// </summary>
        protected SpreadsheetCell createBooleanCell(ColumnDefinition column, object value)
        {
            var cell = new SpreadsheetCell();
            if (value is bool boolValue && boolValue)
            {
                cell.Value = "●";
                cell.ForegroundColor = column is ActivityColumnDefinition
                    ? ExportConstants.ActivityUsedForeColor
                    : ExportConstants.BooleanPropertyForeColor;
                cell.Alignment = HorizontalAligment.Center;
                cell.Font = ExportConstants.MatrixRowFont;
            }

            return cell;
        }

        protected SpreadsheetCell createActivityCell(ColumnDefinition column, GridRowData rowData)
        {
            var value = getValue(column.DisplayValue, rowData);
            return createActivityCell(column, value);
        }

        /// <summary>
        /// The value must be null or a boxed ActivityTypeEnum, or the nullable cast throws. Null
        /// shows "-", Active shows "Active", and every other member shows "Inactive".
        /// </summary>
        protected SpreadsheetCell createActivityCell(ColumnDefinition column, object value)
        {
            var cell = new SpreadsheetCell();
            cell.Alignment = HorizontalAligment.Center;
            cell.Font = ExportConstants.MatrixRowFont;


            switch ((ActivityTypeEnum?)value)
            {
                case ActivityTypeEnum.Active:
                    cell.Value = "Active";
                    break;
                case null:
                    cell.Value = "-";
                    break;
                default:
                    cell.Value = "Inactive";
                    break;
            }

            return cell;
        }

        protected  SpreadsheetCell createListCell(ColumnDefinition column, GridRowData rowData)
        {
            return new SpreadsheetCell()
            {
                Value = getListValue(column.DisplayValue, rowData)
            };
        }

        /// <summary>
        /// The input unit passed to the helper is gigabytes, and so is the output unit.
        /// </summary>
        protected SpreadsheetCell createSizeCell(ColumnDefinition column, GridRowData rowData)
        {
            var value = getValue(column.DisplayValue, rowData);
            return createDefaultCell(HumanizeDataSize.GetHumanizedDataSize(value, DataSizeUnitEnum.GigaByte, DataSizeUnitEnum.GigaByte));
        }

        protected SpreadsheetCell createSizeCellInMb(ColumnDefinition column, GridRowData rowData, DataSizeUnitEnum inputUnit)
        {
            var value = getValue(column.DisplayValue, rowData);
            return createDefaultCell(HumanizeDataSize.GetHumanizedDataSizeInRequiredUnit(value, inputUnit, DataSizeUnitEnum.GigaByte));
        }

        /// <summary>
        /// Works only when the row is a SiteOverviewGridViewModel; any other row type makes the
        /// cast throw. The applied policies are joined with ", ".
        /// </summary>
        private SpreadsheetCell createPolicyColumnDefinition(GridRowData rowData)
        {
            var formatter = (SiteOverviewGridViewModel)(object)rowData;
            return createDefaultCell(string.Join(", ", formatter.PoliciesApplied));
        }

        /// <summary>
        /// The row must implement ITaskStatusFormatter. The cell shows the status's description
        /// text, not the enum name.
        /// </summary>
        private SpreadsheetCell createTaskStatusCell(GridRowData rowData)
        {
            var taskStatus = ((ITaskStatusFormatter)rowData).Status;
            return createDefaultCell(taskStatus.GetDescription());
        }

        /// <summary>
        /// A null or empty value returns an empty row and ignores the color and height arguments.
        /// The text does not wrap and is left out of automatic column width, so a long description
        /// does not widen the first column up to the 50 cap.
        /// </summary>
        protected SpreadsheetRow addSingleLine(string value, Color? foregroundColor = null , Color? backgroundColor = null, double? rowHeight = null)
        {
            if (string.IsNullOrEmpty(value))
            {
                return new SpreadsheetRow();
            }

            return new SpreadsheetRow()
            {
                RowCells = new List<SpreadsheetCell>()
                {
                    new SpreadsheetCell()
                    {
                        WrapText = false,
                        ParticipatesInAutoWidthColumnCalculation = false,
                        Value = value,
                        ForegroundColor = foregroundColor ?? ExportConstants.DefaultTextColor,
                        BackgroundColor = backgroundColor,
                        Font = ExportConstants.DefaultXlsxCellFont,
                    }
                }
            };
        }

        /// <summary>
        /// The cell holds the index as text, for example "3" for item 3, and the SharedString data
        /// type makes the sheet show that shared item's text instead.
        /// </summary>
        protected SpreadsheetRow addThrottlingSharedStringRow(int sharedItemIndex)
        {
            return new SpreadsheetRow()
            {
                RowCells = new List<SpreadsheetCell>()
                {
                    new SpreadsheetCell()
                    {
                        Value = $"{sharedItemIndex}",
                        SpreadsheetDataType = SpreadsheetDataTypeEnum.SharedString
                    }
                }
            };

        }

        /// <summary>
        /// The title also does not wrap. Unlike addSingleLine it does not check for an empty name,
        /// so it always returns a row with one cell.
        /// </summary>
        private SpreadsheetRow addTitle(string reportName)
        {
            return new SpreadsheetRow()
            {
                RowCells = new List<SpreadsheetCell>()
                {
                    new SpreadsheetCell()
                    {
                        WrapText = false,
                        Value = reportName,
                        Font = ExportConstants.TitleFont,
                        ForegroundColor = ExportConstants.TitleColor
                    }
                }
            };
        }
    }
}
