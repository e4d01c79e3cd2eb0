/*
 * Three user choices, all (0), internal (1) and external (2), with further names for the same
 * three numbers.
 */
namespace MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System.ComponentModel;

    [TypeScript]
    public enum UserSelectionFilterEnum
    {
        [Description("all")]
        All = 0,

		[Description("only internal")]
		Internal = 1,

        [Description("only external")]
        External = 2,

        // Names other parts use for the members above: each stands for the same value.
        [Description("all")] BothUsersAndGuests = All,
        /// <summary>
        /// Each extra name repeats its target's label, so 2 shows "only external" whichever of its
        /// three names ToString returns.
        /// </summary>
        [Description("only external")] Guests = External,
        [Description("only external")] ShowOnlyExternalUsers = External,
        [Description("only internal")] Members = Internal,
        [Description("only internal")] Users = Internal
    }
}
