using System;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.ReportScheduling
{
    /// <summary>
    /// What the edit-subscription dialog needs: the subscription, the time of day reports are
    /// sent and whether email is configured.
    /// </summary>
    [TypeScript]
    public class EditSubscriptionContextDTO
    {
        public DateTime ScheduleTime { get; set; }
        public bool IsEmailConfigured { get; set; }
        public SubscriptionInfoDTO Subscription { get; set; }
    }
}
