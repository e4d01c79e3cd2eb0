/*
 * Report tag values: nine implicit members 0 to 8, explicit 9 to 33 after them, a separate Report
 * at 100, and aliases of the first, third, fourth, fifth and seventh members.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums.Reports
{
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
        /// <summary>
        /// All is 9, one past Licenses at 8; it is a plain value, not a union of tags, since this
        /// type has no [Flags].
        /// </summary>
        All = 9,
        Content = 10,
        Filtered = 11,
        Global = 12,
        Governance = 13,
        GovernanceKit = 14,
        IsAsRecursiveTable = 15,
        LargeTenantUnfriendly = 16,
        LongPersisting = 17,
        MICROSOFT_365 = 18,
        MainReport = 19,
        ModelBased = 20,
        POINT17 = 21,
        POINTTresor = 22,
        Page = 23,
        PermissionsReview = 24,
        PolicyEnforcement = 25,
        RiskAssessment = 26,
        Security = 27,
        SharePoint = 28,
        SharePointGroups = 29,
        Sites = 30,
        SpObject = 31,
        Tenant = 32,
        Directories = 33,
        /// <summary>
        /// Report sits at 100, far from the rest, and also carries [TypeScriptIgnore].
        /// </summary>
        [TypeScriptIgnore]
        Report = 100,

        // Names other parts use for the members above: each stands for the same value.
        Permissions = PermissionReports,
        ItemLevelPermissions = PermissionReports,
        AuditReport = AuditLogs,
        Group = GroupsAndTeams,
        TeamsOverview = GroupsAndTeams,
        User = Users,
        UserReport = Users,
        UsersReport = Users,
        UserInventory = Users,
        FeatureAdoption = Analytics,
        TeamsCollaboration = Analytics
    }
}
