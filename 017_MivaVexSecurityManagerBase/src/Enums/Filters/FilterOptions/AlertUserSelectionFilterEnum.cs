/*
 * Lists the user choices for an alert filter, numbered 0 to 5; AllUsers is 0, the default.
 */
namespace MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System.ComponentModel;

    [TypeScript]
    public enum AlertUserSelectionFilterEnum
    {
        [Description("All Users")]
        AllUsers = 0,

        [Description("External Users")]
        External = 1,

        [Description("Internal Users")]
        Internal = 2,
        
        /// <summary>
        /// The labels for 3 and 4 read "Any of These" and "None of These", unlike the fixed user
        /// groups 0 to 2.
        /// </summary>
        [Description("Any of These")]
        SpecificPeople = 3,

        [Description("None of These")]
        ExcludedSpecificPeople = 4,
        /// <summary>
        /// SpecificPOINTRoleMembers (5) has no Description, and no extra name maps to it.
        /// </summary>
        SpecificPOINTRoleMembers = 5,

        // Names other parts use for the members above: each stands for the same value.
        [Description("All Users")] All = AllUsers,
        [Description("External Users")] ExternalUsers = External,
        [Description("Internal Users")] InternalUsers = Internal,
        [Description("Any of These")] SpecificUsers = SpecificPeople,
        [Description("None of These")] ExcludeUsers = ExcludedSpecificPeople
    }
}
