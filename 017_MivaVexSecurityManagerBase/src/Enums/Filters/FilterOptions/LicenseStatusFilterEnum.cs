namespace MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions
{
    using System.ComponentModel;
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

    /// <summary>
    /// Labels are lowercase fragments used in filter sentences. All is 0 and covers both states.
    /// </summary>
    [TypeScript]
    public enum LicenseStatusFilterEnum
    {
        [Description("licensed or unlicensed")]
        All = 0,

        [Description("licensed")]
        Licensed = 1,

        [Description("not licensed")]
        NotLicensed = 2,

        // Names other parts use for the members above: each stands for the same value.
        [Description("licensed or unlicensed")] AllLicensingStates = All,
        [Description("not licensed")] Unlicensed = NotLicensed
    }
}
