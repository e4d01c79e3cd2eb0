using System;
using System.Collections.Generic;

namespace MivaVex.XCellKit
{
    /// <summary>
    /// A table (an Excel list object) with a header row of its columns' names and its rows. In
    /// streaming mode the rows are not held: they are asked for one at a time through
    /// TableRowRequested while the workbook is saved.
    /// </summary>
    public class SpreadsheetTable
    {
        public string Name { get; }
        /// <summary>
        /// The name of a built-in table style; "None" or no name gives a table without style.
        /// </summary>
        public string StyleName { get; set; }
        public List<SpreadsheetTableColumn> Columns { get; set; } = new List<SpreadsheetTableColumn>();
        public List<SpreadsheetRow> Rows { get; set; } = new List<SpreadsheetRow>();
        public bool IsStreamingMode { get; private set; }

        public event EventHandler<TableRowRequestedEventArgs> TableRowRequested;

        public SpreadsheetTable(string name)
        {
            Name = name;
        }

        public void ActivateStreamingMode()
        {
            IsStreamingMode = true;
        }

        /// <summary>
        /// The rows of the table: in streaming mode those that TableRowRequested hands out, until
        /// a handler sets Finished (or no handler is attached), else Rows.
        /// </summary>
        internal IEnumerable<SpreadsheetRow> GetRows()
        {
            if (!IsStreamingMode)
            {
                foreach (var row in Rows)
                {
                    yield return row;
                }
                yield break;
            }

            while (true)
            {
                var args = new TableRowRequestedEventArgs();
                var handler = TableRowRequested;
                if (handler == null)
                {
                    yield break;
                }
                handler(this, args);
                if (args.Finished)
                {
                    yield break;
                }
                yield return args.Row ?? new SpreadsheetRow();
            }
        }
    }
}
