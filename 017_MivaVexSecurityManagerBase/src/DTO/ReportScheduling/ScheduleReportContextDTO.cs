using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.ReportScheduling
{
    /// <summary>
    /// What the schedule-report dialog needs: the time of day reports are sent, whether email is
    /// configured and the subscriptions the report can join.
    /// </summary>
    [TypeScript]
    public class ScheduleReportContextDTO
    {
        public DateTime ScheduleTime { get; set; }
        public bool IsEmailConfigured { get; set; }
        public List<SubscriptionInfoDTO> ExistingSubscriptions { get; set; }
    }
}
