/*
 * Summarizes one permissions review: category, status, dates, progress counts, whether it was
 * manual, and its history of automated and manual reminders.
 */
using System;
using MivaVex.SecurityManager.Base.Enums.Tasks;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    public class PermissionsReviewEntry
    {
        public int Id { get; set; }

        public int Category { get; set; }

        public string SiteName { get; set; }

        public TaskStatusEnum Status { get; set; }

        public DateTime RequestedDate { get; set; }

        public DateTime? CompletedDate { get; set; }

        public DateTime DueDate { get; set; }

        public int Completed { get; set; }

        public int Total { get; set; }

        public bool IsManual { get; set; }

        public DateTime LastAutomatedMailSent { get; set; }

        /// <summary>
        /// The sender and time of a manual reminder are nullable, while LastAutomatedMailSent
        /// always holds a DateTime.
        /// </summary>
        public int? ManualReminderSentByPrincipalId { get; set; }

        public string ManualReminderSentByDisplayName { get; set; }

        public DateTime? ManualReminderSentUtcTime { get; set; }
    }
}
