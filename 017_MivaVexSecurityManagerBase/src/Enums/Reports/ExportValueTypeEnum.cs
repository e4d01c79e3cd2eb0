namespace MivaVex.SecurityManager.Base.Enums.Reports
{
    /// <summary>
    /// Not marked for TypeScript generation; values are implicit 0 and 1.
    /// </summary>
    public enum ExportValueTypeEnum
    {
        DisplayValue,
        DataField
    }
}
