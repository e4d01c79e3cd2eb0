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
    }
}
