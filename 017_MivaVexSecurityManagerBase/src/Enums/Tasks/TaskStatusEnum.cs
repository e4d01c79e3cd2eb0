using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System.ComponentModel;

namespace MivaVex.SecurityManager.Base.Enums.Tasks
{
    /// <summary>
    /// Only some members have Description; Complete is shown as "Completed".
    /// </summary>
    [TypeScript]
    public enum TaskStatusEnum
    {
        [Description("Pending")]
        Pending,
        [Description("Completed")]
        Complete,
        Future,
        Canceled,
        [Description("Overdue")]
        Overdue,
        Delegated
    }
}
