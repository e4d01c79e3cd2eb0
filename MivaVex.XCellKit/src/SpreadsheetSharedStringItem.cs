using System.Drawing;

namespace MivaVex.XCellKit
{
    /// <summary>
    /// A text of the workbook's shared string table, in its own colour where one is given. Cells
    /// of type SharedString hold the index of an item in their worksheet.
    /// </summary>
    public class SpreadsheetSharedStringItem
    {
        public string Text { get; }
        public Color? ForegroundColor { get; }

        public SpreadsheetSharedStringItem(string text, Color? foregroundColor = null)
        {
            Text = text;
            ForegroundColor = foregroundColor;
        }
    }
}
