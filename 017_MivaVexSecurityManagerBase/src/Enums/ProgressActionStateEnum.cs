/*
 * States of a progress action, numbered 0 to 3, each with display text: Warning reads Completed
 * with errors and Error reads Failed.
 */
using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    [TypeScript]
    public enum ProgressActionStateEnum
    {
        /// <summary>
        /// Running is 0, so the default value reads as Running.
        /// </summary>
        [Description("Running")] Running = 0,
        [Description("Completed")] Completed = 1,
        [Description("Completed with errors")] Warning = 2,
        [Description("Failed")] Error = 3,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Completed")] Complete = Completed,
        [Description("Completed")] Done = Completed,
        [Description("Completed")] Ok = Completed,
        [Description("Completed")] Success = Completed,
        [Description("Completed")] Finished = Completed,
        /// <summary>
        /// Complete, Done, Ok, Success, Finished and Ended all equal Completed (1).
        /// </summary>
        [Description("Completed")] Ended = Completed,
        [Description("Completed with errors")] CompleteWithErrors = Warning,
        [Description("Completed with errors")] CompletedWithErrors = Warning,
        [Description("Completed with errors")] FinishedWithErrors = Warning,
        /// <summary>
        /// CancelledWithErrors maps to Warning (2), not to a separate cancelled state.
        /// </summary>
        [Description("Completed with errors")] CancelledWithErrors = Warning,
        [Description("Failed")] Failed = Error,
        [Description("Failed")] HasFailed = Error,
        /// <summary>
        /// InProgress, Executing and Started all equal Running (0).
        /// </summary>
        [Description("Running")] InProgress = Running,
        [Description("Running")] Executing = Running,
        [Description("Running")] Started = Running
    }
}
