/*
 * Row for one alert history event: who performed it (a name and an optional principal id), UTC
 * performed and triggered times, a status code, an email-sent flag, the query text and the hit
 * count.
 */
using System;

namespace MivaVex.SecurityManager.Base.TableTypes
{
    public class NewAlertHistoryEntry
    {
        public int AlertId { get; set; }
        public string PerformedByUsername { get; set; }
        public int? PerformedByPrincipalId { get; set; }
        public DateTime PerformedOnUTC { get; set; }
        public DateTime TriggeredOnUTC { get; set; }
        public int Status { get; set; }
        public bool IsEmailSent { get; set; }
        public string AuditQuery { get; set; }
        public int NumberOfHits { get; set; }
    }
}
