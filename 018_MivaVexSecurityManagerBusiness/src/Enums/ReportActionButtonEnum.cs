/*
 * Identifies report action buttons by fixed numbers in bands: 0–22 for navigation and management
 * actions, 30 for StopSharingOneDrive, 90–93 for compare and scheduling, and 100–102 for export,
 * search and tenant selection. Values 5 and 6 have no member, so Enum.IsDefined returns false for
 * them.
 */
namespace MivaVex.SecurityManager.Business.Enums
{
    public enum ReportActionButtonEnum
    {
        CreateGroup = 0,
        GrantPermissions = 1,
        AddMembershipToUnifiedGroup = 2,
        GoToGroup = 3,
        GoToSiteCollection = 4,
        BreakInheritance = 7,
        CreateUnifiedGroup = 8,
        RestoreInheritance = 9,
        SnapshotsList = 10,
        TakeSnapshot = 11,
        GoToLiveSpExplorer = 12,
        GoToLiveUnifiedGroupsExplorer = 13,
        DeleteAllTeams = 14,
        RestoreAllTeams = 15,
        EditTenantTeamsSettings = 16,
        DisconnectOneDrives = 17,
        GoToLiveTeams = 18,
        GoToLiveOneDrives = 19,
        GoToParent = 20,
        ScheduledReportSets = 21,
        NewReportSets = 22,
        StopSharingOneDrive = 30,
        Compare = 90,
        CompareWithUnique = 91,
        ScheduleOptions = 92,
        SnapshotSchedule = 93,
        Export = 100,
        Search = 101,
        TenantDropdown = 102
    }
}
