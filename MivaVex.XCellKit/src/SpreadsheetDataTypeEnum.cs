namespace MivaVex.XCellKit
{
    /// <summary>
    /// How a cell's value is written: as text, as a number, or as the index of a shared string
    /// item of its worksheet.
    /// </summary>
    public enum SpreadsheetDataTypeEnum
    {
        String,
        Numeric,
        SharedString
    }
}
