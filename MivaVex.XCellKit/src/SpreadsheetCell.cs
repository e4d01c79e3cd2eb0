using System.Drawing;

namespace MivaVex.XCellKit
{
    /// <summary>
    /// One cell of a row: its value, how the value is written, and its look.
    /// </summary>
    public class SpreadsheetCell
    {
        public object Value { get; set; }
        public SpreadsheetDataTypeEnum SpreadsheetDataType { get; set; } = SpreadsheetDataTypeEnum.String;
        public Color? ForegroundColor { get; set; }
        public Color? BackgroundColor { get; set; }
        public Font Font { get; set; }
        public HorizontalAligment Alignment { get; set; } = HorizontalAligment.General;
        public bool WrapText { get; set; } = true;
        /// <summary>
        /// Whether the cell's text counts when the widths of the columns are worked out.
        /// </summary>
        public bool ParticipatesInAutoWidthColumnCalculation { get; set; } = true;
    }
}
