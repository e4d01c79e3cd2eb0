namespace MivaVex.XCellKit
{
    /// <summary>
    /// A cell's horizontal alignment; General leaves it to the spreadsheet application.
    /// </summary>
    public enum HorizontalAligment
    {
        General,
        Center
    }
}
