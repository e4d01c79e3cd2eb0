using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums.Reports
{
    /// <summary>
    /// Report is 100 and is left out of the generated TypeScript, so the client never sees that
    /// tag.
    /// </summary>
    [TypeScript]
    public enum ReportTagEnum
    {
        PermissionReports,
        ExternalSharing,
        AuditLogs,
        GroupsAndTeams,
        Users,
        CleanupAndHealthChecks,
        Analytics,
        OneDrive,
        Licenses,
        [TypeScriptIgnore]
        Report = 100
    }
}
