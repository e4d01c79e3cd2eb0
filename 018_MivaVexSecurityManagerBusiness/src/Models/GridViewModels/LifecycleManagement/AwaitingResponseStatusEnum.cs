/*
 * Overdue (0) and Active (1) share the label Awaiting Response, so a description lookup cannot
 * tell them apart; Orphaned is 2.
 */
using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.LifecycleManagement
{
    [TypeScript]
    public enum AwaitingResponseStatusEnum
    {
        [Description("Awaiting Response")]
        Overdue = 0,
        [Description("Awaiting Response")]
        Active,
        [Description("Orphaned")]
        Orphaned
    }
}
