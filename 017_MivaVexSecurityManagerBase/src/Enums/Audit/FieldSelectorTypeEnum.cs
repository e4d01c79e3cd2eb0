namespace MivaVex.SecurityManager.Base.Enums.Audit
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

    /// <summary>
    /// CountOnly returns counts without fields, and NoFilter applies no field selection.
    /// </summary>
    public enum FieldSelectorTypeEnum
    {
        NoFilter = 0,
        GeneralFieldSelector = 1,
        ExtendedPropertiesFieldSelector = 2,
        CountOnly = 3,
        UserAnalyticsFieldSelector = 4,
        SPObjectAnalyticsFieldSelector = 5
    }
}
