using System.Drawing;

namespace MivaVex.XCellKit
{
    /// <summary>
    /// The look of a table's header cells.
    /// </summary>
    public class HeaderCellStyle
    {
        public Color? BackgroundColor { get; set; }
        public Color? ForegroundColor { get; set; }
        public Font Font { get; set; }
    }
}
