/*
 * Save builds the .xlsx package in one pass. Each worksheet writes its own part in turn, sharing
 * one SpreadsheetStyles, a running shared-string offset and the table-name and table-id counters
 * that Save keeps. The sheets list is filled as the worksheets are written, with each sheet name
 * cleaned and made unique. The stylesheet is written last because the worksheets' cells register
 * their formats while they are written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace MivaVex.XCellKit
{
    /// <summary>
    /// A workbook of worksheets, saved as an .xlsx document.
    /// </summary>
    public class SpreadsheetWorkbook
    {
        /// <summary>
        /// Longest sheet name that sheetName lets through, suffix included.
        /// </summary>
        private const int MaxSheetNameLength = 31;

        private readonly List<SpreadsheetWorksheet> _worksheets = new List<SpreadsheetWorksheet>();

        public void AddWorksheet(SpreadsheetWorksheet worksheet)
        {
            _worksheets.Add(worksheet);
        }

        /// <summary>
        /// Writes the workbook to the stream. Streaming tables ask for their rows now; the shared
        /// strings are written after every worksheet, so their handlers may still change them.
        /// </summary>
        public void Save(Stream stream)
        {
            // Disposing the document at the end of the using block saves the package to the
            // stream.
            using (var document = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook))
            {
                var workbookPart = document.AddWorkbookPart();
                var styles = new SpreadsheetStyles();
                var sheets = new Sheets();
                // Sheet and table names are compared ignoring case, so Data and data clash.
                var sheetNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                var tableNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                // Incremented before use, so table ids start at 1 and are unique across all
                // worksheets.
                uint tableId = 0;
                // Worksheets number their shared strings from 0. This offset, the count of items
                // on all earlier worksheets, turns those numbers into workbook indexes: if the
                // first worksheet has 3 items, index 0 on the second becomes 3.
                var sharedStringOffset = 0;

                string uniqueTableName(string name)
                {
                    // A table with no name is called Table, and a clash adds 2, 3 and so on, so a
                    // second Sales becomes Sales2.
                    name = string.IsNullOrEmpty(name) ? "Table" : name;
                    var unique = name;
                    for (var n = 2; tableNames.Contains(unique); n++)
                    {
                        unique = name + n;
                    }
                    tableNames.Add(unique);
                    return unique;
                }

                for (var i = 0; i < _worksheets.Count; i++)
                {
                    var worksheet = _worksheets[i];
                    var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                    worksheet.Write(worksheetPart, styles, sharedStringOffset, uniqueTableName, () => ++tableId);
                    // Counted after Write, so items a streaming handler added during it also move
                    // the next worksheet's offset.
                    sharedStringOffset += worksheet.SharedStringItems.Count;

                    // SheetId is the worksheet's position from 1, and Id links the sheet to the
                    // part just written.
                    sheets.Append(new Sheet()
                    {
                        Id = workbookPart.GetIdOfPart(worksheetPart),
                        SheetId = (uint)i + 1,
                        Name = sheetName(worksheet.Name, i + 1, sheetNames)
                    });
                }

                workbookPart.Workbook = new Workbook(sheets);

                // Concatenated in worksheet order, the order the offsets assume; equal texts are
                // not merged, so Count and UniqueCount are the same.
                var items = _worksheets.SelectMany(x => x.SharedStringItems).ToList();
                if (items.Count > 0)
                {
                    var sharedStringPart = workbookPart.AddNewPart<SharedStringTablePart>();
                    sharedStringPart.SharedStringTable = new SharedStringTable(items.Select(toSharedStringItem))
                    {
                        Count = (uint)items.Count,
                        UniqueCount = (uint)items.Count
                    };
                }

                // Written last, once every cell of every worksheet has registered its format.
                var stylesPart = workbookPart.AddNewPart<WorkbookStylesPart>();
                stylesPart.Stylesheet = styles.ToStylesheet();
            }
        }

        private static SharedStringItem toSharedStringItem(SpreadsheetSharedStringItem item)
        {
            // A null item or text becomes an empty string, and Preserve keeps leading and trailing
            // spaces.
            var text = new Text(item?.Text ?? string.Empty) { Space = SpaceProcessingModeValues.Preserve };
            if (item?.ForegroundColor == null)
            {
                return new SharedStringItem(text);
            }

            // A coloured item becomes a single run whose properties give the colour.
            return new SharedStringItem(new Run(
                new RunProperties(new Color() { Rgb = SpreadsheetStyles.ToRgb(item.ForegroundColor.Value) }),
                text));
        }

        /// <summary>
        /// A sheet's name is at most 31 characters, holds none of []:*?/\ and differs from the
        /// other sheets' names.
        /// </summary>
        private static string sheetName(string name, int position, HashSet<string> used)
        {
            // Each of []:*?/\ becomes an underscore, and then apostrophes and spaces are trimmed
            // from both ends: 'a/b' gives a_b.
            var cleaned = new string((name ?? string.Empty).Select(c => "[]:*?/\\".IndexOf(c) >= 0 ? '_' : c).ToArray()).Trim('\'', ' ');
            if (cleaned.Length == 0)
            {
                // An empty name becomes Sheet and the position, such as Sheet3.
                cleaned = "Sheet" + position;
            }
            if (cleaned.Length > MaxSheetNameLength)
            {
                cleaned = cleaned.Substring(0, MaxSheetNameLength);
            }

            var unique = cleaned;
            // A clash adds a space and (2), (3) and so on, cutting the name so the whole fits 31
            // characters: a 31-character name keeps its first 27 characters before the suffix.
            for (var n = 2; used.Contains(unique); n++)
            {
                var suffix = $" ({n})";
                unique = cleaned.Substring(0, Math.Min(cleaned.Length, MaxSheetNameLength - suffix.Length)) + suffix;
            }
            used.Add(unique);
            return unique;
        }
    }
}
