using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    /// <summary>
    /// Ok is shown as "Success" and Loading as "In Progress"; display text comes from the
    /// Description, not the member name.
    /// </summary>
    [TypeScript]
    public enum LoadingStepStatusEnum
    {
        [Description("Success")]        Ok = 1,
        [Description("Warning")]        Warning = 2,
        [Description("Error")]          Error = 3,
        [Description("Info")]           Info = 4,
        [Description("In Progress")]    Loading = 5,
        [Description("Access Denied")]    AccessDenied = 6
    }
}
