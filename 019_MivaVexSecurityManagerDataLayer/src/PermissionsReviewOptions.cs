/*
 * Holds a tenant's permission-review settings: recurrence, start time, review length and reminder
 * lead in days, an optional default policy, a reminder switch, and email banner, message and
 * subject text.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace MivaVex.SecurityManager.DataLayer
{
    public partial class PermissionsReviewOptions
    {
        public int TenantID { get; set; }
        public int RecurrenceValue { get; set; }
        public System.DateTime StartTime { get; set; }
        /// <summary>
        /// This is a nullable bool, so besides true and false it can be null, and callers must
        /// handle null apart from false.
        /// </summary>
        public Nullable<bool> IsEnabled { get; set; }
        public Nullable<int> DefaultPolicyId { get; set; }
        public bool ShouldSendReminder { get; set; }
        public int ReviewDurationInDays { get; set; }
        public string EmailBannerUrl { get; set; }
        public string EmailCustomMessage { get; set; }
        public string EmailCustomSubject { get; set; }
        /// <summary>
        /// This is a whole number of days, and nothing here keeps it below ReviewDurationInDays.
        /// </summary>
        public int ReminderDaysBeforeDueDate { get; set; }
    
        public virtual Tenant Tenant { get; set; }
        public virtual PermissionReviewsPolicies PermissionReviewsPolicies { get; set; }
    }
}
