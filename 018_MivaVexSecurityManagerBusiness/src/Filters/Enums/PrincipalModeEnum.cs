/*
 * Principal display modes numbered 1–4 with Description labels; AllPrincipals is 1, so the default
 * value 0 matches no mode.
 */
using System.ComponentModel;

namespace MivaVex.SecurityManager.Business.Filters.Enums
{
    public enum PrincipalModeEnum
    {
        [Description("All Principals")]
        AllPrincipals = 1,

        [Description("Show Only Groups")]
        ShowOnlyGroups = 2,

        [Description("Show Everything Except SP Groups")]
        ShowEverythingExceptSpGroups = 3,

        [Description("Show Users Only")]
        ShowUsersOnly = 4,
    }
}
