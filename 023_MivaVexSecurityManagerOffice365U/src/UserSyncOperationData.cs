/*
 * Gathers one tenant's user sync timings, counts and error text, then emits them as an
 * Office365UsersSynced telemetry event. Two values are derived rather than set: total fetch time
 * and average time per discovered user. Both are computed when read, so they always match the
 * stored fields at the moment ToTelemetryEvent runs. Tenant, start time and error go in as
 * properties, and everything else goes in as metrics.
 */
using MivaVex.SecurityManager.Base.ApplicationTelemetry;

namespace MivaVex.SecurityManager.Office365UsersWorker
{
    public class UserSyncOperationData
    {
        public int TenantId { get; set; }
        public System.DateTime StartTime { get; set; }
        public double DurationInSeconds { get; set; }
        /// <summary>
        /// Sums five fetch phases: users, roles, licenses, managers and deleted users. Hard-deleted
        /// and incomplete user fetch times are left out. For example, 10 + 2 + 1 + 3 + 0.5 gives
        /// 16.5 s.
        /// </summary>
        public double FetchDurationInSeconds
        {
            get
            {
                return FetchManagersDurationInSeconds + FetchLicensesDurationInSeconds + FetchRolesDurationInSeconds + FetchDeletedUsersDurationInSeconds + FetchUsersDurationInSeconds;
            }
        }
        public double FetchUsersDurationInSeconds { get; set; }
        public double FetchRolesDurationInSeconds { get; set; }
        public double FetchLicensesDurationInSeconds { get; set; }
        public double FetchManagersDurationInSeconds { get; set; }
        public double FetchDeletedUsersDurationInSeconds { get; set; }
        public double FetchHardDeletedUsersDurationInSeconds { get; set; }
        public double FetchIncompleteUsersDurationInSeconds { get; set; }
        /// <summary>
        /// Divides the whole run duration, not just fetch time, by the number of users discovered.
        /// For example, 120 s over 400 users gives 0.3 s. It returns 0 when no users were
        /// discovered, which avoids division by zero.
        /// </summary>
        public double AvgDurationPerUserInSeconds
        {
            get
            {
                if (NumberOfDiscoveredUsers == 0)
                    return 0;

                return DurationInSeconds / NumberOfDiscoveredUsers;
            }
        }
        public double DbSyncDurationInSeconds { get; set; }
        public int NumberOfNewUsers { get; set; }
        public int NumberOfDeletedUsers { get; set; }
        public int NumberOfHardDeletedUsers { get; set; }
        public int NumberOfUpdatedUsers { get; set; }
        public int NumberOfDiscoveredUsers { get; set; }
        /// <summary>
        /// Sent as a property, so a null value means no error text was recorded.
        /// </summary>
        public string Error { get; set; }

        public ApplicationTelemetryEvent ToTelemetryEvent()
        {
            return ApplicationTelemetryEvent.Create("Office365UsersSynced")
                .WithProperty("TenantId", TenantId.ToString())
                .WithProperty("StartTime", StartTime)
                .WithProperty("Error", Error)
                .WithMetric("DurationInSeconds", DurationInSeconds)
                .WithMetric("FetchDurationInSeconds", FetchDurationInSeconds)
                .WithMetric("FetchUsersDurationInSeconds", FetchUsersDurationInSeconds)
                .WithMetric("FetchManagersDurationInSeconds", FetchManagersDurationInSeconds)
                .WithMetric("FetchLicensesDurationInSeconds", FetchLicensesDurationInSeconds)
                .WithMetric("FetchRolesDurationInSeconds", FetchRolesDurationInSeconds)
                .WithMetric("FetchDeletedUsersDurationInSeconds", FetchDeletedUsersDurationInSeconds)
                .WithMetric("AvgDurationPerUserInSeconds", AvgDurationPerUserInSeconds)
                .WithMetric("DbSyncDurationInSeconds", DbSyncDurationInSeconds)
                .WithMetric("NumberOfDiscoveredUsers", NumberOfDiscoveredUsers)
                .WithMetric("NumberOfNewUsers", NumberOfNewUsers)
                .WithMetric("NumberOfDeletedUsers", NumberOfDeletedUsers)
                .WithMetric("NumberOfUpdatedUsers", NumberOfUpdatedUsers)
                .WithMetric("NumberOfHardDeletedUsers", NumberOfHardDeletedUsers)
                .WithMetric("FetchHardDeletedUsersDurationInSeconds", FetchHardDeletedUsersDurationInSeconds)
                .WithMetric("FetchIncompleteUsersDurationInSeconds", FetchIncompleteUsersDurationInSeconds);
        }
    }
}
