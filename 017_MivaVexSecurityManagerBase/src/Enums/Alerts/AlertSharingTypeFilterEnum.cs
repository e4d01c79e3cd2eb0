/*
 * Holds a set of sharing types as bits, from DirectAccess (1) to AnonymousLink (8), so one value
 * such as 9 names two types at once.
 */
namespace MivaVex.SecurityManager.Base.Enums.Alerts
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System;
    using System.ComponentModel;

    [TypeScript]
    [Flags]
    public enum AlertSharingTypeFilterEnum
    {
        None = 0,
        [Description("Direct access")]
        DirectAccess = 1,
        [Description("Shared with people in company")]
        CompanyLink = 2,
        [Description("Shared with specific people")]
        SpecificPeople = 4,
        [Description("Shared with anyone")]
        AnonymousLink = 8,
        /// <summary>
        /// All is 15 (1 + 2 + 4 + 8); a new type needs its own power of two and must be added here
        /// too.
        /// </summary>
        All = DirectAccess | CompanyLink | SpecificPeople | AnonymousLink,

        // Names other parts use for the members above: each stands for the same value.
        Any = All,
        /// <summary>
        /// The three anyone-link names share one label, so 8 reads the same whichever name ToString
        /// returns.
        /// </summary>
        [Description("Shared with anyone")] AnyLinkAnonymous = AnonymousLink,
        [Description("Shared with anyone")] AnyLinkPublic = AnonymousLink,
        [Description("Shared with anyone")] AnyonWhoHasTheLink = AnonymousLink,
        [Description("Shared with people in company")] PeopleInYourCompany = CompanyLink
    }
}
