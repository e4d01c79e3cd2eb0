using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    /// <summary>
    /// Warning is displayed as "Completed with errors" and Error as "Failed".
    /// </summary>
    [TypeScript]
    public enum ProgressActionStateEnum
    {
        [Description("Running")] Running = 0,
        [Description("Completed")] Completed = 1,
        [Description("Completed with errors")] Warning = 2,
        [Description("Failed")] Error = 3
    }
}
