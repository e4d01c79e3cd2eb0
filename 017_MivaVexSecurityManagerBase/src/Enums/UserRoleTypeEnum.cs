/*
 * Numbers a user's role from 0 to 5, each with a label.
 */
namespace MivaVex.SecurityManager.Base.Enums
{
    using System.ComponentModel;
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

    [TypeScript]
    public enum UserRoleTypeEnum
    {
        /// <summary>
        /// SingleOwner is 0, so an unset role reads as "Single Owner".
        /// </summary>
        [Description("Single Owner")]
        SingleOwner = 0,

        [Description("Owner")]
        Owner = 1,

        [Description("Member")]
        Member = 2,

        [Description("Not in group")]
        NotInGroup = 3,

        [Description("Administrator")]
        SiteAdmin = 4,

        [Description("Single Administrator")]
        SingleSiteAdmin = 5,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Single Administrator")] Admin = SingleSiteAdmin,
        /// <summary>
        /// Admin and SiteCollAdmin equal SingleSiteAdmin (5), while CollectionAdmin equals
        /// SiteAdmin (4), so they carry "Single Administrator" and "Administrator" respectively.
        /// </summary>
        [Description("Single Administrator")] SiteCollAdmin = SingleSiteAdmin,
        [Description("Single Owner")] CollectionOwner = SingleOwner,
        [Description("Single Owner")] GroupOwner = SingleOwner,
        [Description("Administrator")] CollectionAdmin = SiteAdmin
    }
}
