/*
 * Write turns each row into a binary record in the temporary file, gathering column widths, the
 * outline flag and table definitions as it goes. It then reads the records back and streams the
 * worksheet XML with OpenXmlWriter. The plain rows come first from row 1, then each table in the
 * order added: a header row of unique column names, its rows, and a table definition part over
 * them. Row numbers must rise strictly across all of these, or bufferRow throws. Shared-string
 * cells hold worksheet-local indexes, which Write shifts by the offset the workbook passes in.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace MivaVex.XCellKit
{
    /// <summary>
    /// A worksheet: its rows from the first row down, then its tables, each placed at a column and
    /// row (both counted from 1) below those rows. The rows are written to a temporary file while
    /// the workbook is saved, so that a streaming table's rows are never all held in memory and
    /// the column widths can still be written ahead of them.
    /// </summary>
    public class SpreadsheetWorksheet
    {
        /// <summary>
        /// Tags for the kind of value in a buffered cell record; readRow turns each tag into its
        /// cell type.
        /// </summary>
        private const byte CellEmpty = 0;
        private const byte CellText = 1;
        private const byte CellNumber = 2;
        private const byte CellSharedString = 3;

        /// <summary>
        /// A table, the column and row (from 1) of its header's first cell, and the look of its
        /// header cells.
        /// </summary>
        private class PlacedTable
        {
            public SpreadsheetTable Table;
            public int Column;
            public int Row;
            public HeaderCellStyle HeaderCellStyle;
        }

        private readonly List<SpreadsheetRow> _rows = new List<SpreadsheetRow>();
        private readonly List<PlacedTable> _tables = new List<PlacedTable>();
        private readonly List<SpreadsheetSharedStringItem> _sharedStringItems = new List<SpreadsheetSharedStringItem>();

        public string Name { get; }

        /// <summary>
        /// The widest a column gets from the widths worked out from its cells; no limit when null.
        /// </summary>
        public double? MaxColumnWidth { get; set; }

        /// <summary>
        /// The index (from 1) of the last row added; 0 while there is none.
        /// </summary>
        public int LastRowIndex => _rows.Count;

        /// <summary>
        /// Read by the workbook to shift indexes and to build the shared string table.
        /// </summary>
        internal IList<SpreadsheetSharedStringItem> SharedStringItems => _sharedStringItems;

        public SpreadsheetWorksheet(string name)
        {
            Name = name;
        }

        public void AddRow(SpreadsheetRow row)
        {
            _rows.Add(row);
        }

        /// <summary>
        /// Adds a text to the shared string table and returns its index in this worksheet, the
        /// value a SharedString cell holds.
        /// </summary>
        public int AddSharedStringItem(SpreadsheetSharedStringItem item)
        {
            _sharedStringItems.Add(item);
            // The index is local to this worksheet; Write adds the count of the earlier
            // worksheets' items to it.
            return _sharedStringItems.Count - 1;
        }

        /// <summary>
        /// Puts another text at an index; it may be called until the workbook has written its
        /// worksheets, so a streaming table's handler may still change what a cell above shows.
        /// </summary>
        public void ChangeSharedStringItem(int index, SpreadsheetSharedStringItem item)
        {
            // An index outside the list throws ArgumentOutOfRangeException.
            _sharedStringItems[index] = item;
        }

        public void AddTable(SpreadsheetTable table, int column, int row, HeaderCellStyle headerCellStyle)
        {
            // Tables are written in the order added, and each must start below every row written
            // before it; a table at or above such a row makes Write throw.
            _tables.Add(new PlacedTable() { Table = table, Column = column, Row = row, HeaderCellStyle = headerCellStyle });
        }

        internal void Write(WorksheetPart worksheetPart, SpreadsheetStyles styles, int sharedStringOffset, Func<string, string> uniqueTableName, Func<uint> nextTableId)
        {
            // Widest text width per column number, gathered from the buffered cells and written
            // ahead of the rows.
            var widths = new Dictionary<int, double>();
            var hasOutline = false;
            // Last row number buffered; rows must rise strictly because they reach the sheet in
            // buffer order.
            var lastRowIndex = 0;
            var tableParts = new List<TablePart>();

            // DeleteOnClose removes the temporary file when the using block ends, also when an
            // exception leaves it.
            using (var buffer = new FileStream(Path.GetTempFileName(), FileMode.Create, FileAccess.ReadWrite, FileShare.None, 65536, FileOptions.DeleteOnClose))
            {
                var bufferWriter = new BinaryWriter(buffer);

                // A row record holds the row number, the visible, master and expanded flags and
                // the cell count, then for each cell its column, style index, kind and text;
                // readRow reads them back in the same order. When styleOf is given, it supplies
                // the style instead of the cell's own look.
                void bufferRow(int rowIndex, int firstColumn, SpreadsheetRow row, Func<SpreadsheetCell, uint?> styleOf = null)
                {
                    if (rowIndex <= lastRowIndex)
                    {
                        // With 5 worksheet rows, a table placed at row 5 throws here; at row 7 it
                        // works and row 6 stays empty.
                        throw new InvalidOperationException($"Row {rowIndex} of worksheet '{Name}' is already taken.");
                    }
                    lastRowIndex = rowIndex;
                    // One detail row anywhere is enough for the sheet to carry outline properties.
                    hasOutline |= !row.IsMaster;

                    bufferWriter.Write(rowIndex);
                    bufferWriter.Write(row.IsVisible);
                    bufferWriter.Write(row.IsMaster);
                    bufferWriter.Write(row.IsExpanded);
                    // A null cell list counts as no cells and a null cell as a default one, which
                    // still takes its column so later cells keep their places.
                    var cells = row.RowCells ?? new List<SpreadsheetCell>();
                    bufferWriter.Write(cells.Count);
                    for (var i = 0; i < cells.Count; i++)
                    {
                        var cell = cells[i] ?? new SpreadsheetCell();
                        var column = firstColumn + i;
                        // The cell's look is registered as a style even when the cell is empty.
                        var style = styleOf?.Invoke(cell) ?? styles.GetStyleIndex(cell.Font, cell.ForegroundColor, cell.BackgroundColor, cell.Alignment, cell.WrapText);
                        var kind = CellText;
                        string text;
                        // An empty value is kept only for its style; readRow drops it when that
                        // style is 0.
                        if (cell.Value == null || (cell.Value is string s && s.Length == 0))
                        {
                            kind = CellEmpty;
                            text = string.Empty;
                        }
                        else if (cell.SpreadsheetDataType == SpreadsheetDataTypeEnum.Numeric)
                        {
                            kind = CellNumber;
                            // Invariant culture is used both ways: the string 1.5 parses to 1.5,
                            // and R writes text that reads back as the same double. A string that
                            // is not a number throws FormatException.
                            text = Convert.ToDouble(cell.Value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture);
                        }
                        else if (cell.SpreadsheetDataType == SpreadsheetDataTypeEnum.SharedString)
                        {
                            kind = CellSharedString;
                            // The value is read as a worksheet-local index and shifted: index 2
                            // with an offset of 3 is written as 5.
                            text = (int.Parse(Convert.ToString(cell.Value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture) + sharedStringOffset).ToString(CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            // Text cells use the current culture, so a date or number in a String
                            // cell appears as that culture formats it.
                            text = Convert.ToString(cell.Value, CultureInfo.CurrentCulture);
                        }

                        // Shared-string cells are left out because they hold only an index, whose
                        // text may still change.
                        if (cell.ParticipatesInAutoWidthColumnCalculation && kind != CellEmpty && kind != CellSharedString)
                        {
                            // The width is the longest line's length plus 2: abc and longer on two
                            // lines give 8, and the result is then capped by MaxColumnWidth.
                            var width = text.Split('\n').Max(x => x.Length) + 2d;
                            if (MaxColumnWidth.HasValue)
                            {
                                width = Math.Min(width, MaxColumnWidth.Value);
                            }
                            // A column keeps the largest width found among its cells.
                            if (!widths.TryGetValue(column, out var current) || current < width)
                            {
                                widths[column] = width;
                            }
                        }

                        bufferWriter.Write(column);
                        bufferWriter.Write(style);
                        bufferWriter.Write(kind);
                        bufferWriter.Write(text);
                    }
                }

                // Worksheet rows take the numbers from 1 on and start at column 1.
                for (var i = 0; i < _rows.Count; i++)
                {
                    bufferRow(i + 1, 1, _rows[i]);
                }

                foreach (var placed in _tables)
                {
                    // The header row comes from the unique column names, without wrapping, with
                    // every cell in the header style.
                    var names = uniqueColumnNames(placed.Table.Columns ?? new List<SpreadsheetTableColumn>());
                    var header = new SpreadsheetRow();
                    foreach (var name in names)
                    {
                        header.AddCell(new SpreadsheetCell() { Value = name, WrapText = false });
                    }
                    var headerStyle = placed.HeaderCellStyle;
                    // With no header style this gives 0, the default format.
                    var headerStyleIndex = styles.GetStyleIndex(headerStyle?.Font, headerStyle?.ForegroundColor, headerStyle?.BackgroundColor, HorizontalAligment.General, false);
                    bufferRow(placed.Row, placed.Column, header, cell => headerStyleIndex);

                    var rowCount = 0;
                    // In streaming mode each row is buffered as soon as the handler hands it out,
                    // so the worksheet does not keep it.
                    foreach (var row in placed.Table.GetRows())
                    {
                        rowCount++;
                        bufferRow(placed.Row + rowCount, placed.Column, row);
                    }

                    // A table with no columns still writes its rows but gets no table definition.
                    if (names.Count == 0)
                    {
                        continue;
                    }

                    // A table holds at least one row below its header, so an empty one keeps an
                    // empty row.
                    lastRowIndex = Math.Max(lastRowIndex, placed.Row + Math.Max(rowCount, 1));
                    // The range runs from the header's first cell to the last column of the last
                    // row. At column 2 and row 3, with 3 columns and 4 rows, it is B3:D7; with no
                    // rows it is B3:D4.
                    var reference = $"{ColumnName(placed.Column)}{placed.Row}:{ColumnName(placed.Column + names.Count - 1)}{placed.Row + Math.Max(rowCount, 1)}";
                    // Name and DisplayName share the name made unique across the workbook.
                    var tableName = uniqueTableName(placed.Table.Name);
                    var tablePart = worksheetPart.AddNewPart<TableDefinitionPart>();
                    var table = new Table()
                    {
                        Id = nextTableId(),
                        Name = tableName,
                        DisplayName = tableName,
                        Reference = reference,
                        TotalsRowShown = false
                    };
                    table.Append(new AutoFilter() { Reference = reference });
                    table.Append(new TableColumns(names.Select((name, index) => new TableColumn() { Id = (uint)index + 1, Name = name })) { Count = (uint)names.Count });
                    // Only row stripes are shown; the style gets a name only when StyleName is set
                    // and is not None.
                    var styleInfo = new TableStyleInfo() { ShowFirstColumn = false, ShowLastColumn = false, ShowRowStripes = true, ShowColumnStripes = false };
                    if (!string.IsNullOrEmpty(placed.Table.StyleName) && placed.Table.StyleName != "None")
                    {
                        styleInfo.Name = placed.Table.StyleName;
                    }
                    table.Append(styleInfo);
                    tablePart.Table = table;
                    // This relationship id links the table part to the worksheet.
                    tableParts.Add(new TablePart() { Id = worksheetPart.GetIdOfPart(tablePart) });
                }

                // Flush pushes the buffered records into the file before it is rewound to read
                // them back.
                bufferWriter.Flush();
                buffer.Position = 0;
                var bufferReader = new BinaryReader(buffer);

                // OpenXmlWriter writes the part element by element, so the rows are never built
                // into one tree.
                using (var writer = OpenXmlWriter.Create(worksheetPart))
                {
                    writer.WriteStartElement(new Worksheet());
                    if (hasOutline)
                    {
                        // Detail rows follow their master row.
                        writer.WriteElement(new SheetProperties(new OutlineProperties() { SummaryBelow = false }));
                    }
                    // Columns must come before SheetData, which is why the widths were gathered
                    // while buffering.
                    if (widths.Count > 0)
                    {
                        // One column element per column, in rising column order.
                        writer.WriteElement(new Columns(widths.OrderBy(x => x.Key).Select(x => new Column()
                        {
                            Min = (uint)x.Key,
                            Max = (uint)x.Key,
                            Width = x.Value,
                            CustomWidth = true
                        })));
                    }

                    writer.WriteStartElement(new SheetData());
                    // Row records are read until the end of the file.
                    while (buffer.Position < buffer.Length)
                    {
                        writer.WriteElement(readRow(bufferReader));
                    }
                    writer.WriteEndElement();

                    if (tableParts.Count > 0)
                    {
                        // Table parts come after the sheet data.
                        writer.WriteElement(new TableParts(tableParts) { Count = (uint)tableParts.Count });
                    }
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// The letters of a column counted from 1: 1 is A, 27 is AA.
        /// </summary>
        internal static string ColumnName(int column)
        {
            // Bijective base 26: 28 gives rest 1, which is B, then column 1 gives A, so the result
            // is AB. 26 gives Z, and zero or less gives an empty string.
            var name = string.Empty;
            while (column > 0)
            {
                var rest = (column - 1) % 26;
                name = (char)('A' + rest) + name;
                column = (column - rest - 1) / 26;
            }
            return name;
        }

        private static Row readRow(BinaryReader reader)
        {
            // The fields are read in the order bufferRow wrote them.
            var rowIndex = reader.ReadInt32();
            var isVisible = reader.ReadBoolean();
            var isMaster = reader.ReadBoolean();
            var isExpanded = reader.ReadBoolean();
            var row = new Row() { RowIndex = (uint)rowIndex };
            if (!isVisible)
            {
                row.Hidden = true;
            }
            // A detail row sits at outline level 1; only a master row that is not expanded is
            // marked collapsed.
            if (!isMaster)
            {
                row.OutlineLevel = 1;
            }
            else if (!isExpanded)
            {
                row.Collapsed = true;
            }

            var cellCount = reader.ReadInt32();
            for (var i = 0; i < cellCount; i++)
            {
                var column = reader.ReadInt32();
                var style = reader.ReadUInt32();
                var kind = reader.ReadByte();
                var text = reader.ReadString();
                // An empty cell with the default style is dropped; a styled empty cell is kept
                // with only its style.
                if (kind == CellEmpty && style == 0)
                {
                    continue;
                }

                var cell = new Cell() { CellReference = ColumnName(column) + rowIndex };
                if (style != 0)
                {
                    cell.StyleIndex = style;
                }
                switch (kind)
                {
                    case CellText:
                        // Text goes inline in the cell, not into the shared string table.
                        cell.DataType = CellValues.InlineString;
                        cell.InlineString = new InlineString(new Text(text) { Space = SpaceProcessingModeValues.Preserve });
                        break;
                    case CellNumber:
                        // A number cell gets no data type, which the format reads as a number.
                        cell.CellValue = new CellValue(text);
                        break;
                    case CellSharedString:
                        cell.DataType = CellValues.SharedString;
                        // The value is the workbook-wide index that bufferRow already shifted.
                        cell.CellValue = new CellValue(text);
                        break;
                }
                row.Append(cell);
            }
            return row;
        }

        /// <summary>
        /// A table's column names must differ from each other and not be empty: a repeated name
        /// gets a number, an empty one the column's.
        /// </summary>
        private static List<string> uniqueColumnNames(List<SpreadsheetTableColumn> columns)
        {
            // Names are compared ignoring case: Id, an empty name and id in columns 1 to 3 give
            // Id, Column2 and id2.
            var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var names = new List<string>();
            for (var i = 0; i < columns.Count; i++)
            {
                var name = string.IsNullOrWhiteSpace(columns[i]?.Name) ? $"Column{i + 1}" : columns[i].Name;
                var unique = name;
                for (var n = 2; used.Contains(unique); n++)
                {
                    unique = name + n;
                }
                used.Add(unique);
                names.Add(unique);
            }
            return names;
        }
    }
}
