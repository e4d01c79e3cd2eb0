/*
 * Job types with explicit numbers from 2 to 20; 6 and 14 are unused, and nothing is 0 or 1, so the
 * default value has no name.
 */
namespace MivaVex.SecurityManager.Base.Enums
{
     public enum PersistedJobTypeEnum
    {
   
        /// <summary>
        /// Explicit numbers keep every value fixed even if members are reordered.
        /// </summary>
        ScheduledReports = 2,
        AuditLogCollector = 3,
        AuditLogDataRetention = 4,
        AuditLogStatsToDbWriter = 5,
        FeatureUsageJob = 7,
        IsAppLatestVersionJob=8,
        PermissionsReviewNotifier = 9,
        EmailSender = 10,
        InactiveContentSiteOwnerJob = 11,
        InactiveContentAdminSummary = 12,
        LicenseStatusRefresh = 13,
        PolicyEnforcement = 15,
        SyncWorkersDiagnosticsJob = 16,
        IndexReorganizationJob = 17,
        ExternalUsersLastLoggedInJob =18,
        NotificationsDispatchJob = 19,
        GraphGroupsSync = 20,

        // Names other parts use for the members above: each stands for the same value.
        ApplicationUpdateCheck = IsAppLatestVersionJob,
        /// <summary>
        /// AuditLogElasticDbWriter shares 5 with AuditLogStatsToDbWriter.
        /// </summary>
        AuditLogElasticDbWriter = AuditLogStatsToDbWriter,
        ExternalUsersLastLoggedIn = ExternalUsersLastLoggedInJob,
        FeatureUsage = FeatureUsageJob,
        IndexMaintenance = IndexReorganizationJob,
        NotificationsDispatch = NotificationsDispatchJob,
        SyncWorkersDiagnostics = SyncWorkersDiagnosticsJob,
        /// <summary>
        /// Reports shares 2, the lowest value, with ScheduledReports.
        /// </summary>
        Reports = ScheduledReports
    }

}
