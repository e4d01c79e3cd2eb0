/*
 * Statuses of a loading step, numbered 1 to 7, with display text on every one except Skipped; no
 * member is 0, so the default value has no name.
 */
using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    [TypeScript]
    public enum LoadingStepStatusEnum
    {
        [Description("Success")]        Ok = 1,
        [Description("Warning")]        Warning = 2,
        [Description("Error")]          Error = 3,
        [Description("Info")]           Info = 4,
        [Description("In Progress")]    Loading = 5,
        [Description("Access Denied")]    AccessDenied = 6,
        Skipped = 7,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Access Denied")] AccessError = AccessDenied,
        /// <summary>
        /// Complete, Finished and Processed all equal Ok, which is 1.
        /// </summary>
        [Description("Success")] Complete = Ok,
        [Description("Success")] Finished = Ok,
        [Description("Success")] Processed = Ok,
        /// <summary>
        /// CompletedWithError maps to Warning (2), not to Error.
        /// </summary>
        [Description("Warning")] CompletedWithError = Warning,
        [Description("Error")] ERROR = Error,
        [Description("Error")] Failed = Error,
        /// <summary>
        /// INPROGRESS is an alias of Loading, whose Description reads In Progress.
        /// </summary>
        [Description("In Progress")] INPROGRESS = Loading
    }
}
