/*
 * Groups string constants that name built-in warning panel actions.
 */
namespace MivaVex.SecurityManager.Business.Enums
{
    /// <summary>
    /// Each value is a compile-time constant, so changing one means rebuilding every assembly that
    /// compares against it; values are upper-case with no separators.
    /// </summary>
    public class BuiltinWarningPanelActions
    {
        public const string TakeSnapshot = "TAKESNAPSHOT";
        public const string ViewSnapshots = "VIEWSNAPSHOTS";
        public const string ExtensionManager = "EXTENSIONS";
        public const string SaveReportAsHtml = "SAVEHTMLREPORT";
        public const string SelectContentDisplayLevel = "SELECTLEVEL";
        public const string ForceGenerateReport = "FORCEGENERATEREPORT";
        public const string OpenHealthAndUsageService = "MANAGEUSAGESERVICE";
        public const string DiscoverServers = "DISCOVERSERVERS";
        public const string OpenConnectToDialog = "OPENCONNECTTODIALOG";
        public const string OpenSnapshotOptions = "OPENSNAPSHOTOPTIONS";
        public const string OpenAdministration = "ADMINISTRATION";
        public const string EditAdministrationGroup = "EDITADMINGROUP";
        public const string AddNewDomainAdministration = "ADDDOMAIN";
    }
}
