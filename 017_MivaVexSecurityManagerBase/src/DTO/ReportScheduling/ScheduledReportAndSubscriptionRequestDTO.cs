using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.ReportScheduling
{
    /// <summary>
    /// One row picked in the scheduled reports list: a whole subscription (SubscriptionId) or one
    /// scheduled report (ScheduledReportId).
    /// </summary>
    [TypeScript]
    public class ScheduledReportAndSubscriptionRequestDTO
    {
        public bool IsSubscription { get; set; }
        [TypeScriptIsNullable]
        public int? SubscriptionId { get; set; }
        [TypeScriptIsNullable]
        public int? ScheduledReportId { get; set; }
        public string ReportOrSubscriptionName { get; set; }
    }
}
