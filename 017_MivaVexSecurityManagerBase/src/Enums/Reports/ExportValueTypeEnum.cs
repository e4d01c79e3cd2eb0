namespace MivaVex.SecurityManager.Base.Enums.Reports
{
    /// <summary>
    /// Not marked for TypeScript generation; values are implicit 0 and 1.
    /// </summary>
    public enum ExportValueTypeEnum
    {
        DisplayValue,
        DataField,

        // Names other parts use for the members above: each stands for the same value.
        DisplayText = DisplayValue,
        Text = DisplayValue,
        PropertyName = DataField,
        LinkUrl = DataField
    }
}
