namespace MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System.ComponentModel;

    /// <summary>
    /// SpecificPeople includes the listed users, and ExcludedSpecificPeople excludes them.
    /// </summary>
    [TypeScript]
    public enum AlertUserSelectionFilterEnum
    {
        [Description("All Users")]
        AllUsers = 0,

        [Description("External Users")]
        External = 1,

        [Description("Internal Users")]
        Internal = 2,
        
        [Description("Any of These")]
        SpecificPeople = 3,

        [Description("None of These")]
        ExcludedSpecificPeople = 4
    }
}
