/*
 * Records the outcome of one email send attempt and turns it into a telemetry event.
 * ToTelemetryEvent names the event EmailJobPendingEmailSent and copies every property onto it
 * under its own property name. TenantId, EmailMode and SentSuccessfully are converted to strings
 * first, while the two timestamps and the string fields are passed as they are.
 */
using MivaVex.SecurityManager.Base.ApplicationTelemetry;
using MivaVex.SecurityManager.Base.Enums;
using System;


namespace MivaVex.SecurityManager.Business.SystemJobs.Helpers
{
    public class SentEmailOperationData
    {
        public bool SentSuccessfully { get; set; }
        public int TenantId { get; set; }
        public string SentTo { get; set; }
        public DateTime TimeRequested { get; set; }
        public DateTime TimeProcessed { get; set; }
        public string EmailTemplateName { get; set; }
        public EmailModeEnum EmailMode { get; set; }
        public string Error { get; set; }
        
        /// <summary>
        /// Each WithProperty call returns the event, so the calls chain and the result of the last
        /// one is returned.
        /// </summary>
        public ApplicationTelemetryEvent ToTelemetryEvent()
        {
            return ApplicationTelemetryEvent
                .Create(ApplicationTelemetryEventName.EmailJobPendingEmailSent.ToString())
                .WithProperty(nameof(TenantId), TenantId.ToString())
                .WithProperty(nameof(TimeRequested), TimeRequested)
                .WithProperty(nameof(TimeProcessed), TimeProcessed)
                .WithProperty(nameof(EmailTemplateName), EmailTemplateName)
                .WithProperty(nameof(EmailMode), EmailMode.ToString())
                .WithProperty(nameof(SentTo), SentTo)
                .WithProperty(nameof(SentSuccessfully), SentSuccessfully.ToString())
                .WithProperty(nameof(Error), Error);
        }
    }
}
