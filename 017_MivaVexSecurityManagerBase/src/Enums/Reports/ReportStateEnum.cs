/*
 * Report outcome states: the first twenty members are numbered implicitly 0 to 19, later ones
 * explicitly, and many aliases fold other names onto these values.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums.Reports
{
    [TypeScript]
    public enum ReportStateEnum
    {
        /// <summary>
        /// Ok is 0, so default(ReportStateEnum) is Ok, and equally None, NoError, Success, Ready
        /// and its other aliases.
        /// </summary>
        Ok,
        IsLoading,
        EmptyReport,
        EmptyOk,
        Cancelled,
        Error,
        EmptyPermissionReports,
        InvalidFilterSelection,
        SnapshotRequired,
        AuditEnabledRequired,
        AuditBlobsNotYetGenerated,
        MaxClausesExceeded,
        PermissionsReviewDisabled,
        AuditExchangeDisabled,
        UserPrivacyProtected,
        EmptyPermissionReviewActions,
        ScheduledReportsLicensing,
        VoyagerConnectionNotConfigured,
        EmptyScheduledReports,
        EmptyAlertsReports,
        /// <summary>
        /// Expired's 20 directly follows EmptyAlertsReports at 19. Inserting a member anywhere
        /// above would push EmptyAlertsReports to 20, silently turning it into an alias of Expired.
        /// </summary>
        Expired = 20,
        Unauthorized = 21,
        NotEnoughPermissions = 22,
        TenantNotAvailable = 23,
        /// <summary>
        /// 24 is skipped, so an integer 24 cast to this type matches no name.
        /// </summary>
        DataProviderQueryLimited = 25,
        NoActionPermisionOnRows = 26,
        PrivateOneDrive = 27,

        // Names other parts use for the members above: each stands for the same value.
        None = Ok,
        NoError = Ok,
        Normal = Ok,
        Success = Ok,
        Loaded = Ok,
        Ready = Ok,
        DataFound = Ok,
        ReportDataLoaded = Ok,
        Empty = EmptyReport,
        ReportEmpty = EmptyReport,
        NoData = EmptyReport,
        NoResults = EmptyReport,
        EmptyResults = EmptyReport,
        NoDataToDisplay = EmptyReport,
        NoDataAvailable = EmptyReport,
        GeneratedDataNoData = EmptyReport,
        ParentGeneratedDataNoData = EmptyOk,
        NoDataAvailableForActionLogsReport = EmptyPermissionReviewActions,
        NoDataAvailableForAlertsReport = EmptyAlertsReports,
        ConfigurationMissing = VoyagerConnectionNotConfigured,
        DataPrivacyEnabled = UserPrivacyProtected,
        DataProviderQueryTooManyClauses = MaxClausesExceeded,
        ExchangeManagementConfigurationNotEnabled = AuditExchangeDisabled,
        LicenseUnauthorized = ScheduledReportsLicensing,
        Failed = Error,
        /// <summary>
        /// NotExecutedYet shares the value 1 with IsLoading.
        /// </summary>
        NotExecutedYet = IsLoading,
        DataProviderQueryDisabled = AuditEnabledRequired
    }
}
