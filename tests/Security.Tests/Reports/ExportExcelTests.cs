/*
 * Exports small grid and tree data sets with ExportExcel and GroupAccessReportExportExcel into
 * memory, then reads the workbook back with the Open XML SDK to check its layout. The expected
 * layout is header texts in rows 1 and 2, a status or notice in A4, and the data table starting
 * with its header row at row 6. column() builds a ColumnDefinition bound to one row property,
 * dataSet() wraps rows in an ExportDataSet titled "Sites", and read() maps each cell reference to
 * its text however the cell stores it. The tests cover value formatting, the row limit, non-Ok
 * report states, column choice and order, and a group access tree export.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels;
using MivaVex.SecurityManager.Business.Utilities.AutoMapper;
using MivaVex.SecurityManager.Reports.Export.Excel;
using MivaVex.SecurityManager.Reports.Export.Excel.Implementations;
using MivaVex.SecurityManager.Reports.Export.Utils;
using Xunit;

namespace Security.Tests.Reports
{
    public class ExportExcelTests
    {
        /// <summary>
        /// Adds a number and a flag to GridRowData, whose Name the tests also set, so one row type
        /// yields text, numeric and boolean cells.
        /// </summary>
        public class SiteRow : GridRowData
        {
            public int Items { get; set; }
            public bool External { get; set; }
        }

        /// <summary>
        /// The field serves as both display value and data field. Passing a subclass such as
        /// BoolColumnDefinition keeps its own formatting while header and binding are set here.
        /// </summary>
        private static ColumnDefinition column(string field, string header, ColumnDefinition definition = null)
        {
            definition = definition ?? new ColumnDefinition();
            definition.HeaderText = header;
            definition.SetDisplayValue(field);
            definition.SetDataField(field);
            return definition;
        }

        /// <summary>
        /// Each set uses the enum's default report type, which the non-Ok test expects as the sheet
        /// name.
        /// </summary>
        private static ExportDataSet dataSet(ReportStateEnum state, List<ColumnDefinition> columns, params GridRowData[] rows)
        {
            return new ExportDataSet(default(ReportTypeEnum), rows.ToList(), columns, state, ReportControlTypeEnum.Grid,
                new ExportHeaderData("Sites", "All sites of the tenant", null), 1);
        }

        /// <summary>Cell texts of the sheet by reference (inline, shared or numeric), and the cells.</summary>
        private static (Dictionary<string, string> Texts, Dictionary<string, Cell> Cells, WorksheetPart Part, SpreadsheetDocument Doc, string SheetName) read(MemoryStream stream)
        {
            // The bytes are copied into a new read-only stream, so opening the document does not
            // depend on where the export left the stream's position.
            var doc = SpreadsheetDocument.Open(new MemoryStream(stream.ToArray()), false);
            var sheet = doc.WorkbookPart.Workbook.Sheets.Elements<Sheet>().Single();
            var part = (WorksheetPart)doc.WorkbookPart.GetPartById(sheet.Id);
            // Shared strings are loaded only when the workbook has a shared string table;
            // otherwise shared is null and a SharedString cell would throw below.
            var shared = doc.WorkbookPart.SharedStringTablePart?.SharedStringTable.Elements<SharedStringItem>().Select(x => x.InnerText).ToList();
            var cells = part.Worksheet.Descendants<Cell>().ToDictionary(c => c.CellReference.Value);
            // Inline strings come from the inline element and shared strings from the table by
            // index; anything else, such as a number, comes from CellValue, and a cell without a
            // value maps to null.
            var texts = cells.ToDictionary(c => c.Key, c =>
                c.Value.DataType?.Value == CellValues.InlineString ? c.Value.InlineString.InnerText
                : c.Value.DataType?.Value == CellValues.SharedString ? shared[int.Parse(c.Value.CellValue.Text)]
                : c.Value.CellValue?.Text);
            // The document is returned still open; each test disposes it with using.
            return (texts, cells, part, doc, sheet.Name);
        }

        [Fact]
        public void GridRowsExportAsTableBelowTheHeaderRows()
        {
            var columns = new List<ColumnDefinition>
            {
                column("Name", "Site"),
                column("Items", "Items"),
                column("External", "External", new BoolColumnDefinition()),
            };
            var rows = new GridRowData[]
            {
                new SiteRow { Name = " Alpha ", Items = 3, External = true },
                new SiteRow { Name = "Beta", Items = 7, External = false },
            };
            var stream = new MemoryStream();

            // A limit of 100 is above the two rows, so none is cut.
            new ExportExcel(dataSet(ReportStateEnum.Ok, columns, rows), 100).Export(stream);

            var sheet = read(stream);
            using (sheet.Doc)
            {
                Assert.Equal("Sites", sheet.SheetName);
                Assert.Equal("Sites", sheet.Texts["A1"]);
                Assert.Equal("All sites of the tenant", sheet.Texts["A2"]);
                // Rows 1-3 are the header, row 4 the (empty) notice; the table starts at row 6.
                Assert.Equal("", sheet.Texts["A4"]);
                var table = sheet.Part.TableDefinitionParts.Single().Table;
                // A6:C8 spans three columns and a header row plus two data rows, so the table
                // covers exactly the exported data.
                Assert.Equal("A6:C8", table.Reference.Value);
                Assert.Equal(new[] { "Site", "Items", "External" }, table.TableColumns.Elements<TableColumn>().Select(x => x.Name.Value));
                Assert.Equal(new[] { "Site", "Items", "External" }, new[] { "A6", "B6", "C6" }.Select(x => sheet.Texts[x]));

                // The name " Alpha " comes out as "Alpha", so text values are trimmed.
                Assert.Equal("Alpha", sheet.Texts["A7"]);
                Assert.Equal(CellValues.InlineString, sheet.Cells["A7"].DataType.Value);
                Assert.Equal("3", sheet.Texts["B7"]);
                // A null DataType marks a numeric cell, so Items is stored as a number, not as
                // text.
                Assert.Null(sheet.Cells["B7"].DataType);
                // True is written as "●" and false as no text, so C8 is either missing or has a
                // null value.
                Assert.Equal("●", sheet.Texts["C7"]);
                Assert.Equal("Beta", sheet.Texts["A8"]);
                Assert.Equal("7", sheet.Texts["B8"]);
                Assert.False(sheet.Texts.ContainsKey("C8") && sheet.Texts["C8"] != null);
            }
        }

        [Fact]
        public void RowsPastTheLimitAreLeftOutAndTheNoticeSaysSo()
        {
            var columns = new List<ColumnDefinition> { column("Name", "Site") };
            var stream = new MemoryStream();

            // With a limit of 1 and two rows, only Alpha is written and row 8 gets no cell at all.
            new ExportExcel(dataSet(ReportStateEnum.Ok, columns, new SiteRow { Name = "Alpha" }, new SiteRow { Name = "Beta" }), 1).Export(stream);

            var sheet = read(stream);
            using (sheet.Doc)
            {
                Assert.Equal("Export row threshold reached", sheet.Texts["A4"]);
                Assert.Equal("Alpha", sheet.Texts["A7"]);
                Assert.False(sheet.Texts.ContainsKey("A8"));
            }
        }

        [Theory]
        [InlineData(ReportStateEnum.NoResults, "There is no data to show for this report.")]
        [InlineData(ReportStateEnum.Error, "There was an error while exporting this report.")]
        public void NotOkStateExportsTheStatusBelowTheHeader(ReportStateEnum state, string status)
        {
            var stream = new MemoryStream();

            new ExportExcel(dataSet(state, new List<ColumnDefinition> { column("Name", "Site") }, new SiteRow { Name = "Alpha" }), 100).Export(stream);

            var sheet = read(stream);
            using (sheet.Doc)
            {
                // In a non-Ok state the sheet takes the report type's name rather than "Sites",
                // which the Ok test sees.
                Assert.Equal(default(ReportTypeEnum).ToString(), sheet.SheetName);
                Assert.Equal("Sites", sheet.Texts["A1"]);
                Assert.Equal(status, sheet.Texts["A4"]);
                // No table and no row values are written, even though the set holds a row.
                Assert.Empty(sheet.Part.TableDefinitionParts);
                Assert.DoesNotContain("Alpha", sheet.Texts.Values);
            }
        }

        [Fact]
        public void OnlyColumnsPrintableInExcelExportInExportPositionOrder()
        {
            // pdfOnly (PDF format) and notPrintable (IsPrintable false) must be left out, while
            // excel (Excel format) and first (ExportPosition 1) stay.
            var pdfOnly = column("Items", "Items");
            pdfOnly.PrintableFormatType = ExportFormatTypeEnum.PDF;
            var notPrintable = column("External", "External", new BoolColumnDefinition());
            notPrintable.IsPrintable = false;
            var first = column("Items", "Count");
            first.ExportPosition = 1;
            var excel = column("Name", "Site");
            excel.PrintableFormatType = ExportFormatTypeEnum.Excel;
            var stream = new MemoryStream();

            new ExportExcel(dataSet(ReportStateEnum.Ok, new List<ColumnDefinition> { excel, pdfOnly, notPrintable, first }, new SiteRow { Name = "Alpha", Items = 2 }), 100).Export(stream);

            var sheet = read(stream);
            using (sheet.Doc)
            {
                var table = sheet.Part.TableDefinitionParts.Single().Table;
                // first comes before excel even though it is listed last, so columns follow
                // ExportPosition; "Count" heads the Items column.
                Assert.Equal(new[] { "Count", "Site" }, table.TableColumns.Elements<TableColumn>().Select(x => x.Name.Value));
                Assert.Equal("2", sheet.Texts["A7"]);
                Assert.Equal("Alpha", sheet.Texts["B7"]);
            }
        }

        // The inherited export-only Site Type column (given here as an Excel column) of a group
        // access row reads the site type recorded for its site collection, not the base SiteType.
        [Fact]
        public void GroupAccessExport_RowShowsTheSiteTypeOfItsSiteCollection()
        {
            // The list is the site's child; both carry SiteCollectionId 7, but only the site sets
            // a SiteType (Team).
            var list = new AccessReportSharePointObjectViewModel { Name = "Documents", SiteCollectionId = 7 };
            var site = new AccessReportSharePointObjectViewModel { Name = "Sales", SiteCollectionId = 7, SiteType = SiteTypeEnum.Team, PermissionsOnChildObjectsOnly = true, Children = { list } };
            var root = new FlatTreeListData { Children = { new GroupAccessGroupsView { Name = "Sales Members", Children = { site } } } };
            var columns = new List<ColumnDefinition> { column("Name", "SharePoint Object"), column("SiteTypeLabelExportValue", "Site Type") };
            var data = new ExportDataSet(ReportTypeEnum.Teams_SharedChannelOverview, root, columns, ReportStateEnum.Ok, ReportControlTypeEnum.Tree,
                new ExportHeaderData("Group Access", "", null), 1);
            var stream = new MemoryStream();

            new GroupAccessReportExportExcel(data, AutoMapperConfig.ConfigureMapper(), 100).Export(stream);

            var sheet = read(stream);
            using (sheet.Doc)
            {
                // The first data row, A7, is the list, not the group or the site above it.
                Assert.Equal("Documents", sheet.Texts["A7"]);
                // The list has no SiteType of its own, yet it shows "Microsoft Team", the label of
                // the Team type recorded for its site collection.
                Assert.Equal("Microsoft Team", sheet.Texts["B7"]);
            }
        }
    }
}
