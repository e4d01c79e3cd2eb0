/*
 * Holds one tenant's permissions-review settings: recurrence, enabled flag, start time, optional
 * default policy, reminder timing and email customizations.
 */
using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    public class PermissionsReviewOptionsDto
    {
        public int TenantID { get; set; }

        public int RecurrenceValue { get; set; }

        /// <summary>
        /// IsEnabled can be null as well as true or false.
        /// </summary>
        public bool? IsEnabled { get; set; }

        public DateTime StartTime { get; set; }

        public int? DefaultPolicyId { get; set; }

        public bool ShouldSendReminder { get; set; }

        public DateTime ReviewDurationInDays { get; set; }

        public int ReminderDaysBeforeDueDate { get; set; }

        public string EmailBannerUrl { get; set; }

        public string EmailCustomMessage { get; set; }

        public string EmailCustomSubject { get; set; }
    }
}
