using System.Collections.Generic;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.ReportScheduling
{
    /// <summary>
    /// An action (such as delete) on several scheduled reports and subscriptions of a tenant.
    /// </summary>
    [TypeScript]
    public class ScheduledReportsAndSubscriptionsActionRequestDTO
    {
        public int TenantId { get; set; }
        public List<ScheduledReportAndSubscriptionRequestDTO> ScheduledReportsAndSubscriptions { get; set; }
    }
}
