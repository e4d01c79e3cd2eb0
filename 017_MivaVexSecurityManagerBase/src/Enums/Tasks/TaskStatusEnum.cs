/*
 * Task status values 0 to 9 with aliases; only Pending, Complete, Overdue and the aliases carry a
 * Description attribute.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System.ComponentModel;

namespace MivaVex.SecurityManager.Base.Enums.Tasks
{
    [TypeScript]
    public enum TaskStatusEnum
    {
        /// <summary>
        /// Pending is 0, so default(TaskStatusEnum) is Pending, and also Active, NotStarted,
        /// InProgress and its other aliases.
        /// </summary>
        [Description("Pending")]
        Pending,
        [Description("Completed")]
        Complete,
        Future,
        Canceled,
        [Description("Overdue")]
        Overdue,
        Delegated,
        /// <summary>
        /// Failed's 6 continues Delegated's implicit 5; inserting a member earlier would push
        /// Delegated to 6 and merge it with Failed.
        /// </summary>
        Failed = 6,
        SucceededWithErrors = 7,
        Viewed = 8,
        AwaitingApproval = 9,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Completed")] Completed = Complete,
        [Description("Completed")] Done = Complete,
        [Description("Completed")] Succeeded = Complete,
        [Description("Completed")] Resolved = Complete,
        [Description("Pending")] Active = Pending,
        [Description("Pending")] PENDING = Pending,
        [Description("Pending")] NotStarted = Pending,
        [Description("Pending")] Created = Pending,
        [Description("Pending")] NEW = Pending,
        [Description("Pending")] AwaitingReview = Pending,
        [Description("Pending")] PendingFromPolicy = Pending,
        [Description("Pending")] NotViewed = Pending,
        [Description("Pending")] InProgress = Pending
    }
}
