/*
 * Detailed view of one alert history entry, with the same fields as AlertHistoryDTO plus the audit
 * query text. It does not inherit from that class, so a change to one is not carried into the
 * other.
 */
using MivaVex.SecurityManager.Base.Enums.Alerts;
using System;

namespace MivaVex.SecurityManager.Base.DTO.Alerts.History
{
    public class AlertHistoryDetailsDTO
    {
        public Guid Id { get; set; }
        public int AlertInstanceId { get; set; }

        public AlertTypeEnum AlertType { get; set; }
        public AlertScopeEnum AlertScope { get; set; }
        public string PerformedByUsername { get; set; }
        public int? PerformedByPrincipalId { get; set; }
        public string PerformedByDisplayName { get; set; }
        public DateTime PerformedOnUTC { get; set; }
        public DateTime TriggeredOnUTC { get; set; }
        public AlertStatusEnum Status { get; set; }
        /// <summary>
        /// Holds 0 when no resolver was set, while ResolvedOnUTC stays null.
        /// </summary>
        public int ResolvedByPrincipalId { get; set; }
        public string ResolvedByDisplayName { get; set; }
        public DateTime? ResolvedOnUTC { get; set; }
        public string Comment { get; set; }
        public bool IsEmailSent { get; set; }
        public string AuditQuery { get; set; }
    }
}
