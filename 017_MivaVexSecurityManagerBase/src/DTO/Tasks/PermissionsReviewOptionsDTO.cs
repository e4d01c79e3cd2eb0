/*
 * Options for scheduling permissions reviews: an optional default policy, start date, working days
 * allowed, an enabled flag, and whether to send a reminder and how many days before the due date.
 */
using System;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks
{
    [TypeScript]
    public class PermissionsReviewOptionsDTO
    {
        [TypeScriptIsNullable]
        public int? SelectedDefaultPolicyId { get; set; }

        public DateTime StartDate { get; set; }

        public int WorkDays { get; set; }

        public bool ShouldSendReminder { get; set; }

        public int ReminderDaysBeforeDueDate { get; set; }

        public bool IsEnabled { get; set; }
    }
}
