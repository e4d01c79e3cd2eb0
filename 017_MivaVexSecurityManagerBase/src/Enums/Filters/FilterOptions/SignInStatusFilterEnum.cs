namespace MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System.ComponentModel;

    /// <summary>
    /// All is 0 and covers both sign-in states.
    /// </summary>
    [TypeScript]
    public enum SignInStatusFilterEnum
    {
        [Description("allowed or denied")]
        All = 0,

        [Description("allowed")]
        Allowed = 1,

        [Description("denied")]
        Denied = 2,

        // Names other parts use for the members above: each stands for the same value.
        [Description("allowed or denied")] BothSignInStatuses = All,
        [Description("allowed")] EnabledAccounts = Allowed,
        [Description("denied")] DisabledAccounts = Denied
    }
}
