/*
 * Collects the counters and timing of one alert run and turns them into a telemetry event. The
 * stopwatch starts when the object is built, so DurationInSeconds grows until ToTelemetryEvent
 * stops it; the executor sets the counts as the run goes.
 */
using MivaVex.SecurityManager.Base.ApplicationTelemetry;
using System;
using System.Diagnostics;

namespace MivaVex.SecurityManager.Business.Alerts
{
    public class AlertOperationData
    {
        public Guid TenantId { get; set; }
        /// <summary>
        /// Local time set by the caller, unlike the UTC times stored in alert history.
        /// </summary>
        public DateTime StartTime { get; set; }
        public int AuditEventsInExecutionBatch { get; set; }
        public long AuditEventsExecutionBatchSizeInBytes { get; set; }

        public int TotalEnabledAlerts { get; set; }
        public int TotalAlertHits { get; set; }
        public int TotalMailsSent { get; set; }

        public bool HadErrors { get; set; }
        /// <summary>
        /// Set when the ten-minute limit cancelled the parallel alert loop.
        /// </summary>
        public bool AlertDurationLongerThan10Min { get; set; }

        public double DurationInSeconds { get { return _alertDuration.Elapsed.TotalSeconds; } }

        private readonly Stopwatch _alertDuration;

        public AlertOperationData()
        {
            _alertDuration = new Stopwatch();
            _alertDuration.Start();
        }

        /// <summary>
        /// Stops the stopwatch first, so the duration sent and any later reading stay fixed at the
        /// end of the run.
        /// </summary>
        public ApplicationTelemetryEvent ToTelemetryEvent()
        {
            _alertDuration.Stop();
            return ApplicationTelemetryEvent.Create("AlertExecutorCompleted")
                .WithProperty("TenantId", TenantId.ToString())
                .WithProperty("StartTime", StartTime)
                .WithProperty("AlertDurationLongerThan10Min", AlertDurationLongerThan10Min.ToString())
                .WithProperty("HadErrors", HadErrors.ToString())
                .WithMetric("DurationInSeconds", DurationInSeconds)
                .WithMetric("TotalEnabledAlerts", TotalEnabledAlerts)
                .WithMetric("TotalAlertHits", TotalAlertHits)
                .WithMetric("TotalMailsSent", TotalMailsSent)
                .WithMetric("AuditEventsInExecutionBatch", AuditEventsInExecutionBatch)
                .WithMetric("AuditEventsExecutionBatchSizeInBytes", AuditEventsExecutionBatchSizeInBytes);
        }
    }
}
