/*
 * Collects one tenant's admin roles sync results and turns them into an AdminRolesSynced telemetry
 * event. Tenant and start time go in as properties, and durations and counts go in as metrics.
 */
using System;
using MivaVex.SecurityManager.Base.ApplicationTelemetry;

namespace MivaVex.SecurityManager.Office365UsersWorker.GlobalAdminWorker
{
    public class AdminRolesSyncOperationData
    {
        public int TenantId { get; set; }
        public DateTime StartTime { get; set; }
        public double DurationInSeconds { get; set; }
        public double FetchDurationInSeconds { get; set; }
        /// <summary>
        /// Measured only up to the end of the user insert, so fetch plus this value can be less
        /// than DurationInSeconds.
        /// </summary>
        public double DbSyncDurationInSeconds { get; set; }
        /// <summary>
        /// Both counters add up rows reported by the user insert, which covers global and
        /// SharePoint admins together.
        /// </summary>
        public int NumberOfNewGlobalAdmins { get; set; }
        public int NumberOfUpdatedGlobalAdmins { get; set; }

        public ApplicationTelemetryEvent ToTelemetryEvent()
        {
            return ApplicationTelemetryEvent.Create("AdminRolesSynced")
                .WithProperty("TenantId", TenantId.ToString())
                .WithProperty("StartTime", StartTime)
                .WithMetric("DurationInSeconds", DurationInSeconds)
                .WithMetric("FetchDurationInSeconds", FetchDurationInSeconds)
                .WithMetric("DbSyncDurationInSeconds", DbSyncDurationInSeconds)
                .WithMetric("NumberOfNewGlobalAdmins", NumberOfNewGlobalAdmins)
                .WithMetric("NumberOfUpdatedGlobalAdmins", NumberOfUpdatedGlobalAdmins);
        }
    }
}
