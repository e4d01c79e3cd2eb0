/*
 * Report row contract for a review task's status and for who completed the task and when. Both
 * completion fields are nullable, while Status is an enum and always holds a value.
 */
using System;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Reports.FormatterContracts
{
    [TypeScript]
    public interface ISitePermissionsReviewTaskStatusFormatter
    {
        [TypeScriptIsNullable]
        PermissionsReviewerUserViewModel CompletedByUser { get; set; }

        [TypeScriptIsNullable]
        DateTime? DateCompleted { get; set; }

        TaskStatusEnum Status { get; set; }
    }
}
