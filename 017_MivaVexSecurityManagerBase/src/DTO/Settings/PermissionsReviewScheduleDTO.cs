/*
 * Describes a review schedule: a due-date period, whether to send a reminder before the due date,
 * the reminder period, and a start time.
 */
using System;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Settings
{
    [TypeScript]
    public class PermissionsReviewScheduleDTO
    {
        public int DueDatePeriod { get; set; }
        public bool SendReminderBeforeDueDate { get; set; }
        public int DueDateReminderPeriod { get; set; }
        public DateTime StartTime { get; set; }
    }
}
