using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    [TypeScript]
    public enum AdminTypeEnum
    {
        /// <summary>
        /// Primary is displayed as "Primary Admin" and Secondary as just "Admin".
        /// </summary>
        [Description("Primary Admin")] Primary = 0,
        [Description("Admin")] Secondary = 1,
        [Description("Administrators Group")] SiteAdministratorGroup = 2,
        None = 3,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Primary Admin")] BaseOwner = Primary,
        [Description("Primary Admin")] PrimaryAdmin = Primary,
        [Description("Admin")] SecondaryAdmin = Secondary,
        [Description("Admin")] SiteAdmin = Secondary,
        [Description("Admin")] SCAdmin = Secondary
    }
}
