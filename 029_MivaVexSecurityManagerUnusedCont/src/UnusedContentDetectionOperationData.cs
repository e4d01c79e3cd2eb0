/*
 * Collects one tenant's detection run results and turns them into a telemetry event named
 * UnusedContentDetectionCompleted. The sync manager fills the fields as each source finishes.
 * Error messages travel as string properties, while durations and group counts travel as numeric
 * metrics.
 */
using MivaVex.SecurityManager.Base.ApplicationTelemetry;
using System;

namespace MivaVex.SecurityManager.UnusedContentWorker
{
    public class UnusedContentDetectionOperationData
    {
        public int TenantId { get; set; }

        public DateTime StartTime { get; set; }
        public double DurationInSeconds { get; set; }
        public double YammerDurationInSeconds { get; set; }
        public double TeamsDurationInSeconds { get; set; }
        public double ExchangeDurationInSeconds { get; set; }
        
        public int TotalNumberOfGroups { get; set; }
        /// <summary>
        /// Counts groups from the 7-day Office 365 report that have no received-email count.
        /// </summary>
        public int Last7DaysGroupsWithUnusedMailbox { get; set; }
        public int TotalNumberOfYammerGroups { get; set; }
        /// <summary>
        /// Counts Office 365-connected Yammer groups whose liked, posted and read counts are all
        /// null.
        /// </summary>
        public int Last7DaysGroupsWithUnusedYammer { get; set; }
        public string Error { get; set; }

        public string TeamsActivityError { get; set; }
        public string YammerActivityError { get; set; }
        public string ExchangeActivityError { get; set; }


        /// <summary>
        /// TenantId is turned into a string explicitly, while StartTime is passed as a DateTime.
        /// The error fields go in as they are, so a source that did not fail contributes null.
        /// </summary>
        public ApplicationTelemetryEvent ToTelemetryEvent()
        {
            return ApplicationTelemetryEvent.Create("UnusedContentDetectionCompleted")
                .WithProperty(nameof(TenantId), this.TenantId.ToString())
                .WithProperty(nameof(StartTime), StartTime)
                .WithProperty(nameof(Error), Error)
                .WithProperty(nameof(TeamsActivityError), TeamsActivityError)
                .WithProperty(nameof(YammerActivityError), YammerActivityError)
                .WithProperty(nameof(ExchangeActivityError), ExchangeActivityError)

                .WithMetric(nameof(DurationInSeconds), this.DurationInSeconds)
                .WithMetric(nameof(TeamsDurationInSeconds), this.TeamsDurationInSeconds)
                .WithMetric(nameof(YammerDurationInSeconds), this.YammerDurationInSeconds)
                .WithMetric(nameof(ExchangeDurationInSeconds), this.ExchangeDurationInSeconds)

                .WithMetric(nameof(TotalNumberOfGroups), this.TotalNumberOfGroups)
                .WithMetric(nameof(Last7DaysGroupsWithUnusedMailbox), this.Last7DaysGroupsWithUnusedMailbox)
                .WithMetric(nameof(TotalNumberOfYammerGroups), this.TotalNumberOfYammerGroups)
                .WithMetric(nameof(Last7DaysGroupsWithUnusedYammer), this.Last7DaysGroupsWithUnusedYammer);
        }
    }
}
