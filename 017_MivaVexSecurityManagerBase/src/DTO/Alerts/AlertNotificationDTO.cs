/*
 * Notification about one alert trigger. It links the alert instance to its history entry and
 * carries the type, scope and trigger time; the resource name may be null.
 */
using MivaVex.SecurityManager.Base.Enums.Alerts;
using System;

namespace MivaVex.SecurityManager.Base.DTO.Alerts
{
    [TypeScriptGenerationAttribute.TypeScript]
    public class AlertNotificationDTO
    {
        public int AlertInstanceId { get; set; }
        public Guid AlertInstanceHistoryId { get; set; }
        public AlertTypeEnum Type { get; set; }
        public AlertScopeEnum Scope { get; set; }
        public DateTime TriggeredOnUTC { get; set; }
        [TypeScriptGenerationAttribute.TypeScriptIsNullable]
        public string ResourceName { get; set; }
    }
}
