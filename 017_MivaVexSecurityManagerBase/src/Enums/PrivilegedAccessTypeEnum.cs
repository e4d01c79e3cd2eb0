/*
 * Three kinds of privileged access, numbered 0 to 2, each with display text; O365AdminRoles is the
 * zero default.
 */
using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    [TypeScript]
    public enum PrivilegedAccessTypeEnum
    {
        [Description("Microsoft 365 Admin Roles")] O365AdminRoles = 0,
        [Description("Owners/Administrators")] OwnersOrAdministrators = 1,
        [Description("Full Control on Site")] FullControllOnSite = 2,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Microsoft 365 Admin Roles")] GlobalAdmin = O365AdminRoles,
        /// <summary>
        /// SiteCollectionAdmin equals OwnersOrAdministrators (1), and GlobalAdmin above equals
        /// O365AdminRoles (0).
        /// </summary>
        [Description("Owners/Administrators")] SiteCollectionAdmin = OwnersOrAdministrators,
        /// <summary>
        /// FullControlPrincipal equals FullControllOnSite (2).
        /// </summary>
        [Description("Full Control on Site")] FullControlPrincipal = FullControllOnSite
    }
}
