/*
 * Holds extra detail for a task, with every field nullable: who last ran it and when, the
 * lifecycle action taken, a comment, an overdue due date and whether a review is in progress.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;


namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    [TypeScript]
    public class TaskExtraInfoDTO
    {
        [TypeScriptIsNullable] public string LastExecutedByDisplayName { get; set; }
        [TypeScriptIsNullable] public DateTime? ExecutedOn { get; set; }
        [TypeScriptIsNullable] public InactiveContentActionsEnum? LifecycleActionType { get; set; }
        [TypeScriptIsNullable] public string Comment { get; set; }
        [TypeScriptIsNullable] public DateTime? OverdueDueDate { get; set; }
        [TypeScriptIsNullable] public bool? IsReviewInProgress { get; set; }
    }
}
