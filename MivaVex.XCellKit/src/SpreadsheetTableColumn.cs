/*
 * The name of one table column, which its header cell shows.
 */
namespace MivaVex.XCellKit
{
    public class SpreadsheetTableColumn
    {
        public string Name { get; set; }
    }
}
