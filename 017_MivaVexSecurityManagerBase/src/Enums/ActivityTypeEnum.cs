using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    [TypeScript]
    public enum ActivityTypeEnum
    {
        [Description("Inactive")]   Inactive = 0,
        /// <summary>
        /// KeepUntil is displayed as "Kept".
        /// </summary>
        [Description("Kept")]       KeepUntil = 1,
        [Description("Active")]     Active = 2,
        Deleted = 3,
        Expired = 4,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Kept")] UntilDate = KeepUntil
    }

    
}
