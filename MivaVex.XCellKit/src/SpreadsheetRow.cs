using System.Collections.Generic;

namespace MivaVex.XCellKit
{
    /// <summary>
    /// A row of cells from the first column on. A row that is not a master row is a detail row of
    /// the master row above it (one outline level below it); a collapsed master row is written
    /// with its details folded.
    /// </summary>
    public class SpreadsheetRow
    {
        public List<SpreadsheetCell> RowCells { get; set; } = new List<SpreadsheetCell>();
        public bool IsVisible { get; set; } = true;
        public bool IsMaster { get; set; } = true;
        public bool IsExpanded { get; set; } = true;

        public void AddCell(SpreadsheetCell cell)
        {
            RowCells.Add(cell);
        }
    }
}
