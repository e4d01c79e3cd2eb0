/*
 * Holds a report subscription: delivery by email or SharePoint upload, a Schedule, last-run
 * outcome, an enabled flag, the reports it includes and the owner's status flags. It has no logic,
 * so keeping the run fields consistent is up to the code that fills them.
 */
using System;
using System.Collections.Generic;
using MivaVex.Standard.Scheduling;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.ScheduledReports
{
    public class SubscriptionInfo
    {
        public int ID { get; set; }
        public int TenantID { get; set; }
        public string Name { get; set; }
        public string EmailCustomMessage { get; set; }
        /// <summary>
        /// SendToEmail and SendToSharePoint are independent flags, so both channels may be on at
        /// once.
        /// </summary>
        public bool SendToEmail { get; set; }
        public string EmailReceiversList { get; set; }
        /// <summary>
        /// LastRunOn and LastSuccessfulRunOn are separate, so they can differ after a failed run,
        /// which LastRunFailed and LastRunFailReason describe.
        /// </summary>
        public DateTime? LastRunOn { get; set; }
        public DateTime? LastSuccessfulRunOn { get; set; }
        public bool LastRunFailed { get; set; }
        public string LastRunFailReason { get; set; }
        public bool SendToSharePoint { get; set; }
        public string SharePointUploadUrl { get; set; }
        public Guid SharePointDocLibGuid { get; set; }
        public Guid SharePointSubsiteGuid { get; set; }
        public int? UploadSiteID { get; set; }
        public Schedule Schedule { get; set; }
        public bool IsEnabled { get; set; }
        /// <summary>
        /// Virtual and not initialized, so it is null until assigned, and a subclass may override
        /// it.
        /// </summary>
        public virtual List<ScheduledReportInfo> ScheduledReports { get; set; }
        public int SubscriptionOwnerPrincipalID { get; set; }
        public string SubscriptionOwnerPrincipalName { get; set; }
        public string SubscriptionOwnerDisplayName { get; set; }
        public bool IsSubscriptionOwnerExternalUser { get; set; }
        public bool IsSubscriptionOwnerSignInEnabled { get; set; }
        public bool IsSubscriptionOwnerDeleted { get; set; }
    }
}
