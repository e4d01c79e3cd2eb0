/*
 * Flat record of one triggered alert: who performed the action and when, when the alert fired, its
 * status, who resolved it and when, a comment, and whether mail was sent. Type, scope and status
 * are kept as raw ints.
 */
using System;

namespace MivaVex.SecurityManager.Base.Alerts.History
{
    public class AlertHistoryEntry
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
    }
}
