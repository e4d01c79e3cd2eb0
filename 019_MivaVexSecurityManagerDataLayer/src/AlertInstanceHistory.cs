/*
 * Records one triggering of an alert instance, linked by AlertInstanceId: when it fired and was
 * handled, who acted on it (by user name and an optional principal id), its status, an optional
 * resolving principal and time, a comment, whether mail was sent, the audit query used and the hit
 * count.
 */
using MivaVex.SecurityManager.Base.Enums.Alerts;
using System;

namespace MivaVex.SecurityManager.DataLayer
{
    public class AlertInstanceHistory
    {
        public Guid Id { get; set; }
        public int AlertInstanceId { get; set; }

        public string PerformedByUsername { get; set; }
        public int? PerformedByPrincipalId { get; set; }
        public DateTime PerformedOnUTC { get; set; }
        public DateTime TriggeredOnUTC { get; set; }
        public AlertStatusEnum Status { get; set; }
        public int? ResolvedByPrincipalId { get; set; }
        public DateTime? ResolvedOnUTC { get; set; }
        public string Comment { get; set; }
        public bool IsEmailSent { get; set; }
        public string AuditQuery { get; set; }
        public int NumberOfHits { get; set; }
        public virtual AlertInstance AlertInstance { get; set; }
        public virtual Principal Principal_PerformedBy { get; set; }
        public virtual Principal Principal_ResolvedBy { get; set; }
    }
}
