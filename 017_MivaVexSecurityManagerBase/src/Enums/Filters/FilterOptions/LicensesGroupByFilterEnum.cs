namespace MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System.ComponentModel;

    /// <summary>
    /// Department is 0 and is the default grouping.
    /// </summary>
    [TypeScript]
    public enum LicensesGroupByFilterEnum
    {
        [Description("Department")]
        Department = 0,

        [Description("Usage Location")]
        UsageLocation = 1,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Usage Location")] Location = UsageLocation
    }
}
