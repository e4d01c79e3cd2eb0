namespace MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System.ComponentModel;

    /// <summary>
    /// This is the same as UserSelectionFilterEnum, with Specific = 3 added for an explicit user
    /// list.
    /// </summary>
    [TypeScript]
    public enum UserSelectionWithSpecificFilterEnum
    {
        [Description("all")]
        All = 0,

        [Description("only internal")]
        Internal = 1,

        [Description("only external")]
        External = 2,

        [Description("specific")]
        Specific = 3,
        UsersNOTAssignedWithPoint = 4,

        // Names other parts use for the members above: each stands for the same value.
        [Description("all")] AllUsers = All,
        [Description("specific")] SpecificPeople = Specific
    }
}
