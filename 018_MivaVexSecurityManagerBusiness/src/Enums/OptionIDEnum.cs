/*
 * Assigns fixed integer IDs to application-wide options, with wide gaps between groups such as
 * report limits (89–106), audit log settings (5001–5007), refresh thresholds (6500–6505) and the
 * 8000-range permission and lifecycle options. Each member is an ID number, so changing a value
 * changes which option that member refers to. New options can take unassigned numbers inside the
 * gaps.
 */
namespace MivaVex.SecurityManager.Business.Enums
{
    public enum OptionIDEnum
    {
        DatabaseVersion = 1,
        FeatureUsageEnabled = 4,
        FirstFeedbackPassed = 5,

        AuditOperationSettings = 11,

        VerboseLoggingEnabled = 20,
        SqlCommandTimeout = 21,
        WebAppPort = 22,
        WebAppHostName = 23,
        WebAppUseHttps = 24,
        CrawlerDepth = 25,
        MaxConcurrentSharePointWorkersDuringWorkingHours = 26,
        MaxConcurrentSharePointWorkersOffWorkingHours = 27,
        MaxDataTransferSizeInBytes = 28,

        RegisteredTo = 29,
        ValidAudiences = 30,
        HostAppSku = 31,
        HostAppNumberOfProcessors = 32,

        // Default Limits
        DefaultSlowSqlThreshold = 89,
        DefaultMaxNumberOfPrincipalsInReport = 90,
        DefaultMaxNumberOfSiteCollectionsInReport = 91,
        DefaultMaxNumberOfRowsInReportUI = 92,
        DefaultMaxNumberOfRowsInReportExport = 93,
        UsePredefinedThrottlingLimits = 94,
        DefaultMaxNumberOfAuditRowsInReportUI = 95,

        /// <summary>
        /// Default and non-default limits pair by name, not by a fixed offset.
        /// DefaultMaxNumberOfPrincipalsInReport is 90 and MaxNumberOfPrincipalsInReport is 100, but
        /// DefaultMaxNumberOfAuditRowsInReportUI is 95 while MaxNumberOfAuditRowsInReportUI is 106.
        /// </summary>
        MaxNumberOfPrincipalsInReport = 100,
        MaxNumberOfSiteCollectionsInReport = 101,
        MaxNumberOfRowsInReportUI = 102,
        MaxNumberOfRowsInReportExport = 103,
        /// <summary>
        /// The PDF export limit has no Default counterpart in the 89–95 group.
        /// </summary>
        MaxNumberOfRowsInReportExportPdf = 104,
        InactiveContentDays = 105,
        MaxNumberOfAuditRowsInReportUI = 106,

        CurrencyCode = 200,

        UserInactivityDays = 201,

        DatabaseRevisionVersion = 1000,

        RoleBasedSecurityEnabled = 2000,

        TimeOfDayToSendReports = 2132,

        LargeListsItemCountThreshold = 4004,

        AuditNewFeatureTooltipShown = 4005,
        AuditFeedbackTooltipCounter = 4006,
        AuditLogBlobDirectory = 5001,

        AuditIndexLocation = 5003,

        AuditLogSaveBlobToDisk = 5004,

        AuditLogMaxDegreeOfParallelism = 5006,

        AuditLogDataRetentionConfiguration = 5007,

        SiteCollectionRefreshThresholdHours = 6500,
        GroupRefreshThresholdHours = 6501,
        AutodiscoverRefreshThresholdHours = 6502,
        UserRefreshThresholdHours = 6503,
        GlobalAccountRefreshTresholdHours = 6504,
        UnusedContentRefreshTreshold = 6505,

        AllowSiteAdmins = 8000,
        AllowFullControl = 8001,
        IsSharepointAdminSameAsGlobal = 8002,
        InactiveContentJobDelay = 8103,
        InactiveContentDueDateReminderPeriod = 8104,
        InactiveContentDueDatePeriod = 8106,
        PolicyIgnorePeriodInDays = 8200,
        UnusedContentWorkerIgnoreNonWorkingHoursLimitation = 9000,
        ApprovalsAndProvisioningInitialized = 9010,
        IgnoreUsersOnSync = 9500,
        VoyagerConfiguration = 10000
    }
}
