using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums.Reports
{
    /// <summary>
    /// Values are implicit positions from 0, so new states must be appended; Ok is 0 and is also
    /// the default of an unset field.
    /// </summary>
    [TypeScript]
    public enum ReportStateEnum
    {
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
        EmptyAlertsReports
    }
}
