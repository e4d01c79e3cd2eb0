/*
 * Reviewer role bits 1, 2, 4, 8 and 16 with display text; combined values print as names joined by
 * commas, so 5 prints as PrimaryAdministrator, UnifiedGroupOwners.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;
using System.ComponentModel;

namespace MivaVex.SecurityManager.Base.Enums.Tasks.Policies
{
    [Flags]
    [TypeScript]
    public enum ReviewerSharePointRoleTypeEnum
    {
        /// <summary>
        /// None is 0 and also the default value.
        /// </summary>
        [Description("None")]
        None                      = 0,
        [Description("Primary Admin/Owner")]
        PrimaryAdministrator      = 1,
        [Description("Site Admins Group")]
        SiteAdministratorsGroup   = 2,
        [Description("Team/Group Owners")]
        UnifiedGroupOwners        = 4,
        [Description("Site Owners")]
        FullControlOnSite         = 8,
        [Description("Channel Owners")]
        ChannelOwners             = 16
    }
}
