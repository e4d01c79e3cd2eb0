/*
 * Entity for a tenant's scheduled group of reports with a subscribing owner principal. It holds
 * the email settings with a receiver list, the SharePoint upload target fields, an enabled flag
 * and a schedule string. It also records the outcome and times of its most recent runs.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.DataLayer
{
    public class ScheduledReportSet
    {
        public ScheduledReportSet()
        {
            // Starts empty so reports can be added before the set is saved.
            this.ScheduledReports = new HashSet<ScheduledReport>();
        }
    
        public int ID { get; set; }
        public int TenantID { get; set; }
        public string Name { get; set; }
        public string EmailCustomMessage { get; set; }
        public bool SendToEmail { get; set; }
        public string EmailReceiversList { get; set; }
        public bool LastRunFailed { get; set; }
        public string LastRunFailReason { get; set; }
        public bool SendToSharePoint { get; set; }
        public string SharePointUploadUrl { get; set; }
        public Nullable<System.Guid> SharePointDocLibGuid { get; set; }
        public Nullable<System.Guid> SharePointSubsiteGuid { get; set; }
        public Nullable<int> UploadSiteID { get; set; }
        /// <summary>
        /// Schedule is stored as free text, and this type does not check its format.
        /// </summary>
        public string Schedule { get; set; }
        public bool IsEnabled { get; set; }
        public int SubscriptionOwnerPrincipalID { get; set; }
        /// <summary>
        /// Both run times are nullable, so a set can be stored before any run time is recorded.
        /// </summary>
        public Nullable<System.DateTime> LastRunOnUTC { get; set; }
        public Nullable<System.DateTime> LastSuccessfulRunOnUTC { get; set; }
    
        public virtual ConnectedSiteCollection ConnectedSiteCollection { get; set; }
        public virtual Principal Principal { get; set; }
        public virtual ICollection<ScheduledReport> ScheduledReports { get; set; }
        public virtual Tenant Tenant { get; set; }
    }
}
