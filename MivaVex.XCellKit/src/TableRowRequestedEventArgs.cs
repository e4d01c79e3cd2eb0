using System;

namespace MivaVex.XCellKit
{
    /// <summary>
    /// Asks a streaming table for its next row: the handler sets Row, or sets Finished when there
    /// are no more rows.
    /// </summary>
    public class TableRowRequestedEventArgs : EventArgs
    {
        public SpreadsheetRow Row { get; set; }
        public bool Finished { get; set; }
    }
}
