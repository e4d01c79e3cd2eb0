/*
 * Flat record of one alert history entry with every field of AlertHistoryEntry plus AuditQuery.
 * Type, scope and status are plain ints, not enums, and the performer's principal Id and the
 * resolution fields are nullable.
 */
using System;

namespace MivaVex.SecurityManager.Base.Alerts.History
{
    public class AlertHistoryDetailsEntry
    {
        public Guid Id { get; set; }
        public int AlertInstanceId { get; set; }
        public int AlertType { get; set; }
        public int AlertScope { get; set; }
        public string PerformedByUsername { get; set; }
        public int? PerformedByPrincipalId { get; set; }
        public string PerformedByDisplayName { get; set; }
        public DateTime PerformedOnUTC { get; set; }
        public DateTime TriggeredOnUTC { get; set; }
        public int Status { get; set; }
        public int? ResolvedByPrincipalId { get; set; }
        public string ResolvedByDisplayName { get; set; }
        public DateTime? ResolvedOnUTC { get; set; }
        public string Comment { get; set; }
        public bool IsEmailSent { get; set; }
        public string AuditQuery { get; set; }
    }
}
