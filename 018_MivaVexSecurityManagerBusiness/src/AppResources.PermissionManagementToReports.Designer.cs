namespace MivaVex.SecurityManager.Business {
    public partial class AppResources {
        
        public static partial class PermissionManagement {
            
            public static partial class RoleAssigments {
                
                public static string PreviewStepDescription {
                    get {
                        return AppResources.GetString("PermissionManagement.RoleAssigments.PreviewStepDescription");
                    }
                }
                
                public static string PreviewStepName {
                    get {
                        return AppResources.GetString("PermissionManagement.RoleAssigments.PreviewStepName");
                    }
                }
                
                public static string PrincipleSelectionTitle {
                    get {
                        return AppResources.GetString("PermissionManagement.RoleAssigments.PrincipleSelectionTitle");
                    }
                }
                
                public static string Removed(object permissionLevels, object principals, object spObject) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.RoleAssigments.Removed"), new object[] {
                                permissionLevels,
                                principals,
                                spObject});
                }
                
                public static string RemovedRoleAssigment(object spObject) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.RoleAssigments.RemovedRoleAssigment"), new object[] {
                                spObject});
                }
                
                public static string RemovingPrincipalPermissions(object principals, object url) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.RoleAssigments.RemovingPrincipalPermissions"), new object[] {
                                principals,
                                url});
                }
                
                public static string RemovingRoleAssigment(object levels, object principals, object spObject) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.RoleAssigments.RemovingRoleAssigment"), new object[] {
                                levels,
                                principals,
                                spObject});
                }
                
                public static string SomePermissionLevelsAndPrincipalsNotFound {
                    get {
                        return AppResources.GetString("PermissionManagement.RoleAssigments.SomePermissionLevelsAndPrincipalsNotFound");
                    }
                }
                
                public static string SomePermissionLevelsNotFound {
                    get {
                        return AppResources.GetString("PermissionManagement.RoleAssigments.SomePermissionLevelsNotFound");
                    }
                }
                
                public static string SomePrincipalsNotFound {
                    get {
                        return AppResources.GetString("PermissionManagement.RoleAssigments.SomePrincipalsNotFound");
                    }
                }
                
                public static string TargetStepDescription {
                    get {
                        return AppResources.GetString("PermissionManagement.RoleAssigments.TargetStepDescription");
                    }
                }
                
                public static string TargetStepName {
                    get {
                        return AppResources.GetString("PermissionManagement.RoleAssigments.TargetStepName");
                    }
                }
                
                public static string Title {
                    get {
                        return AppResources.GetString("PermissionManagement.RoleAssigments.Title");
                    }
                }
                
                public static string TryingToAdd(object permissionLevels, object principals, object spObject, object siteCollection) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.RoleAssigments.TryingToAdd"), new object[] {
                                permissionLevels,
                                principals,
                                spObject,
                                siteCollection});
                }
                
                public static string TryingToRemove(object permissionLevels, object principal, object spObject, object url) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.RoleAssigments.TryingToRemove"), new object[] {
                                permissionLevels,
                                principal,
                                spObject,
                                url});
                }
            }
            
            public static class RoleInheritance {
                
                public static string BreakRoleInheritance(object url) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.RoleInheritance.BreakRoleInheritance"), new object[] {
                                url});
                }
                
                public static string RestoreRoleInheritance(object url) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.RoleInheritance.RestoreRoleInheritance"), new object[] {
                                url});
                }
            }
            
            public static class SharePointOnline {
                
                public static string Title {
                    get {
                        return AppResources.GetString("PermissionManagement.SharePointOnline.Title");
                    }
                }
                
                public static string TooltipContent {
                    get {
                        return AppResources.GetString("PermissionManagement.SharePointOnline.TooltipContent");
                    }
                }
            }
            
            public static class SiteAdmins {
                
                public static string AllSelectedPrincipalsAreAlreadyMembersOf(object arg0) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.AllSelectedPrincipalsAreAlreadyMembersOf"), new object[] {
                                arg0});
                }
                
                public static string CannotDeleteSiteCollectionOwnerFromThe(object arg0, object arg1) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.CannotDeleteSiteCollectionOwnerFromThe"), new object[] {
                                arg0,
                                arg1});
                }
                
                public static string CannotEditSiteAdministratorsOnTheCentral {
                    get {
                        return AppResources.GetString("PermissionManagement.SiteAdmins.CannotEditSiteAdministratorsOnTheCentral");
                    }
                }
                
                public static string DisabledMessage(object arg0, object arg1) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.DisabledMessage"), new object[] {
                                arg0,
                                arg1});
                }
                
                public static string NoChangesMadePrincipal0IsAlready(object arg0, object arg1) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.NoChangesMadePrincipal0IsAlready"), new object[] {
                                arg0,
                                arg1});
                }
                
                public static string NoChangesMadePrincipal0IsAlreadySecondary(object arg0, object arg1) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.NoChangesMadePrincipal0IsAlreadySecondary"), new object[] {
                                arg0,
                                arg1});
                }
                
                public static string NoChangesWereMadeToTheSite {
                    get {
                        return AppResources.GetString("PermissionManagement.SiteAdmins.NoChangesWereMadeToTheSite");
                    }
                }
                
                public static string NoChangesWillBeMadeToThe(object arg0) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.NoChangesWillBeMadeToThe"), new object[] {
                                arg0});
                }
                
                public static string NoneOfTheSelectedPrincipalsAreMembers(object arg0) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.NoneOfTheSelectedPrincipalsAreMembers"), new object[] {
                                arg0});
                }
                
                public static string NoPrincipalsToRemoveFromTheSite(object arg0) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.NoPrincipalsToRemoveFromTheSite"), new object[] {
                                arg0});
                }
                
                public static string NoPrincipalsWereAddedToTheSite(object arg0) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.NoPrincipalsWereAddedToTheSite"), new object[] {
                                arg0});
                }
                
                public static string Principal0HasBeenRemovedAsThe(object arg0, object arg1) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.Principal0HasBeenRemovedAsThe"), new object[] {
                                arg0,
                                arg1});
                }
                
                public static string Principal0HasBeenSetAsPrim(object arg0, object arg1) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.Principal0HasBeenSetAsPrim"), new object[] {
                                arg0,
                                arg1});
                }
                
                public static string Principal0HasBeenSetAsThe(object arg0, object arg1) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.Principal0HasBeenSetAsThe"), new object[] {
                                arg0,
                                arg1});
                }
                
                public static string Principal0IsAlreadyThePrimaryAdministrator(object arg0, object arg1) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.Principal0IsAlreadyThePrimaryAdministrator"), new object[] {
                                arg0,
                                arg1});
                }
                
                public static string Principal0IsAlreadyTheSecondaryAdmin(object arg0, object arg1) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.Principal0IsAlreadyTheSecondaryAdmin"), new object[] {
                                arg0,
                                arg1});
                }
                
                public static string Principal0IsAlreadyTheSecondaryAdministrator(object arg0, object arg1) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.Principal0IsAlreadyTheSecondaryAdministrator"), new object[] {
                                arg0,
                                arg1});
                }
                
                public static string Principal0WillBecomeTheSecondaryAdministrator(object arg0, object arg1) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.Principal0WillBecomeTheSecondaryAdministrator"), new object[] {
                                arg0,
                                arg1});
                }
                
                public static string Principal0WillBeRemovedAsThe(object arg0, object arg1) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.Principal0WillBeRemovedAsThe"), new object[] {
                                arg0,
                                arg1});
                }
                
                public static string Principal0WillReplace1AsThe(object arg0, object arg1, object arg2) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.Principal0WillReplace1AsThe"), new object[] {
                                arg0,
                                arg1,
                                arg2});
                }
                
                public static string Principal0WillReplace1AsTheSecondary(object arg0, object arg1, object arg2) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.Principal0WillReplace1AsTheSecondary"), new object[] {
                                arg0,
                                arg1,
                                arg2});
                }
                
                public static string PrincipalReplacedPrimaryAdministrator(object newAdmin, object oldAdmin, object url) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.PrincipalReplacedPrimaryAdministrator"), new object[] {
                                newAdmin,
                                oldAdmin,
                                url});
                }
                
                public static string Principals0WereAddedToTheSite(object arg0, object arg1) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.Principals0WereAddedToTheSite"), new object[] {
                                arg0,
                                arg1});
                }
                
                public static string Principals0WereRemovedFromTheSite(object arg0, object arg1) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.Principals0WereRemovedFromTheSite"), new object[] {
                                arg0,
                                arg1});
                }
                
                public static string Principals0WereSuccessfullyAddedToThe(object arg0, object arg1) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.Principals0WereSuccessfullyAddedToThe"), new object[] {
                                arg0,
                                arg1});
                }
                
                public static string Principals0WereSuccessfullyRemovedFromThe(object arg0, object arg1) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.Principals0WereSuccessfullyRemovedFromThe"), new object[] {
                                arg0,
                                arg1});
                }
                
                public static string Principals0WillBeAddedToThe(object arg0, object arg1) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.Principals0WillBeAddedToThe"), new object[] {
                                arg0,
                                arg1});
                }
                
                public static string Principals0WillBeRemovedFromThe(object arg0, object arg1) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.Principals0WillBeRemovedFromThe"), new object[] {
                                arg0,
                                arg1});
                }
                
                public static string SetTheAdministratorsForTheSiteCollection {
                    get {
                        return AppResources.GetString("PermissionManagement.SiteAdmins.SetTheAdministratorsForTheSiteCollection");
                    }
                }
                
                public static string SetThePrimaryAdministratorForTheSelected {
                    get {
                        return AppResources.GetString("PermissionManagement.SiteAdmins.SetThePrimaryAdministratorForTheSelected");
                    }
                }
                
                public static string SetTheSecondaryAdministratorForTheSelected {
                    get {
                        return AppResources.GetString("PermissionManagement.SiteAdmins.SetTheSecondaryAdministratorForTheSelected");
                    }
                }
                
                public static string SetTheUsersToBeAddedTo {
                    get {
                        return AppResources.GetString("PermissionManagement.SiteAdmins.SetTheUsersToBeAddedTo");
                    }
                }
                
                public static string SetTheUsersToBeRemovedFrom {
                    get {
                        return AppResources.GetString("PermissionManagement.SiteAdmins.SetTheUsersToBeRemovedFrom");
                    }
                }
                
                public static string TheSecondaryAdministratorOn0WillNot(object arg0) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.TheSecondaryAdministratorOn0WillNot"), new object[] {
                                arg0});
                }
                
                public static string UserAddedToSiteAdministrators(object User, object url) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.UserAddedToSiteAdministrators"), new object[] {
                                User,
                                url});
                }
                
                public static string UserRemovedFromSiteAdministrators(object User, object url) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.SiteAdmins.UserRemovedFromSiteAdministrators"), new object[] {
                                User,
                                url});
                }
            }
            
            public static class TransferPermissions {
                
                public static string Description {
                    get {
                        return AppResources.GetString("PermissionManagement.TransferPermissions.Description");
                    }
                }
                
                public static string DescriptionKeepDestinationPermissions {
                    get {
                        return AppResources.GetString("PermissionManagement.TransferPermissions.DescriptionKeepDestinationPermissions");
                    }
                }
                
                public static string Title {
                    get {
                        return AppResources.GetString("PermissionManagement.TransferPermissions.Title");
                    }
                }
                
                public static string Warning {
                    get {
                        return AppResources.GetString("PermissionManagement.TransferPermissions.Warning");
                    }
                }
                
                public static string WarningKeepDestinationPermissions {
                    get {
                        return AppResources.GetString("PermissionManagement.TransferPermissions.WarningKeepDestinationPermissions");
                    }
                }
                
                public static string WarningSingleObject {
                    get {
                        return AppResources.GetString("PermissionManagement.TransferPermissions.WarningSingleObject");
                    }
                }
                
                public static string WarningSingleObjectKeepDestinationPermissions {
                    get {
                        return AppResources.GetString("PermissionManagement.TransferPermissions.WarningSingleObjectKeepDestinationPermission" +
                                "s");
                    }
                }
            }
            
            public static class O365GroupManagement {
                
                public static class AddToGroup {
                    
                    public static string NoPrincipalsResolved {
                        get {
                            return AppResources.GetString("PermissionManagement.O365GroupManagement.AddToGroup.NoPrincipalsResolved");
                        }
                    }
                    
                    public static string OperationError {
                        get {
                            return AppResources.GetString("PermissionManagement.O365GroupManagement.AddToGroup.OperationError");
                        }
                    }
                    
                    public static string PrincipalsNotResolvedForEventLogMessage(object arg0) {
                        return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("PermissionManagement.O365GroupManagement.AddToGroup.PrincipalsNotResolvedForEventLogMessage"), new object[] {
                                    arg0});
                    }
                    
                    public static string SomePrincipalsNotResolved {
                        get {
                            return AppResources.GetString("PermissionManagement.O365GroupManagement.AddToGroup.SomePrincipalsNotResolved");
                        }
                    }
                }
            }
        }
        
        public static partial class Reports {
            
            public static string AnErrorOccurredWhileTryingToOpen {
                get {
                    return AppResources.GetString("Reports.AnErrorOccurredWhileTryingToOpen");
                }
            }
            
            public static string GroupedRows {
                get {
                    return AppResources.GetString("Reports.GroupedRows");
                }
            }
            
            public static string NoDataForSelectedFarmMessage {
                get {
                    return AppResources.GetString("Reports.NoDataForSelectedFarmMessage");
                }
            }
            
            public static string ObjectRelationshipReportDesc {
                get {
                    return AppResources.GetString("Reports.ObjectRelationshipReportDesc");
                }
            }
            
            public static string PrincipalsThrottled(object arg0) {
                return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Reports.PrincipalsThrottled"), new object[] {
                                arg0});
            }
            
            public static string WorkflowInstancesPerSiteReportDescription {
                get {
                    return AppResources.GetString("Reports.WorkflowInstancesPerSiteReportDescription");
                }
            }
            
            public static string WorkflowInstancesReportDescription {
                get {
                    return AppResources.GetString("Reports.WorkflowInstancesReportDescription");
                }
            }
            
            public static class ChangeHistory {
                
                public static string SnapshotDatabase(object appName) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Reports.ChangeHistory.SnapshotDatabase"), new object[] {
                                appName});
                }
                
                public static string SnapshotDatabaseDifferent(object appName) {
                    return MivaVex.Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Reports.ChangeHistory.SnapshotDatabaseDifferent"), new object[] {
                                appName});
                }
                
                public static string SnapshotDisk {
                    get {
                        return AppResources.GetString("Reports.ChangeHistory.SnapshotDisk");
                    }
                }
                
                public static string SnapshotDiskDifferent {
                    get {
                        return AppResources.GetString("Reports.ChangeHistory.SnapshotDiskDifferent");
                    }
                }
            }
            
            public static class ContentDbDiskUsage {
                
                public static string ShowsTheSizeOfTheFarmS {
                    get {
                        return AppResources.GetString("Reports.ContentDbDiskUsage.ShowsTheSizeOfTheFarmS");
                    }
                }
            }
            
            public static class ContentLogDiskUsage {
                
                public static string ShowsTheSizeOfTheFarmS {
                    get {
                        return AppResources.GetString("Reports.ContentLogDiskUsage.ShowsTheSizeOfTheFarmS");
                    }
                }
            }
            
            public static class DBDiskUsageSQLDocKit {
                
                public static string ReportDescription {
                    get {
                        return AppResources.GetString("Reports.DBDiskUsageSQLDocKit.ReportDescription");
                    }
                }
            }
            
            public static class DeadDocuments {
                
                public static string CrawlsTheSelectedSiteCollectionAndLists {
                    get {
                        return AppResources.GetString("Reports.DeadDocuments.CrawlsTheSelectedSiteCollectionAndLists");
                    }
                }
            }
            
            public static class FarmVisitors {
                
                public static string ReportDescription {
                    get {
                        return AppResources.GetString("Reports.FarmVisitors.ReportDescription");
                    }
                }
            }
            
            public static class FeatureUsageByEdition {
                
                public static string ReportDescription {
                    get {
                        return AppResources.GetString("Reports.FeatureUsageByEdition.ReportDescription");
                    }
                }
            }
            
            public static class FeatureUsageReports {
                
                public static string ConfigureButtonText {
                    get {
                        return AppResources.GetString("Reports.FeatureUsageReports.ConfigureButtonText");
                    }
                }
                
                public static string ConfigureLicensesText {
                    get {
                        return AppResources.GetString("Reports.FeatureUsageReports.ConfigureLicensesText");
                    }
                }
                
                public static string ConfigureLicensesTextForViewer {
                    get {
                        return AppResources.GetString("Reports.FeatureUsageReports.ConfigureLicensesTextForViewer");
                    }
                }
            }
            
            public static class GroupsWithDisabledOwner {
                
                public static string CleanActionText {
                    get {
                        return AppResources.GetString("Reports.GroupsWithDisabledOwner.CleanActionText");
                    }
                }
                
                public static string CrawlsTheSelectedSiteCollectionAndLists {
                    get {
                        return AppResources.GetString("Reports.GroupsWithDisabledOwner.CrawlsTheSelectedSiteCollectionAndLists");
                    }
                }
            }
            
            public static class GroupsWithoutPermissions {
                
                public static string CrawlsTheSelectedSiteCollectionAndLists {
                    get {
                        return AppResources.GetString("Reports.GroupsWithoutPermissions.CrawlsTheSelectedSiteCollectionAndLists");
                    }
                }
            }
            
            public static class LogDiskUsageSQLDocKit {
                
                public static string ReportDescription {
                    get {
                        return AppResources.GetString("Reports.LogDiskUsageSQLDocKit.ReportDescription");
                    }
                }
            }
            
            public static class OrphanedDatabases {
                
                public static string ReportDescription {
                    get {
                        return AppResources.GetString("Reports.OrphanedDatabases.ReportDescription");
                    }
                }
            }
            
            public static class OrphanedUsersReport {
                
                public static string CrawlsTheSelectedSiteCollectionAndLists {
                    get {
                        return AppResources.GetString("Reports.OrphanedUsersReport.CrawlsTheSelectedSiteCollectionAndLists");
                    }
                }
            }
            
            public static class ReportColumns {
                
                public static string OneDriveActivity {
                    get {
                        return AppResources.GetString("Reports.ReportColumns.OneDriveActivity");
                    }
                }
                
                public static string UnifiedGroupActivity {
                    get {
                        return AppResources.GetString("Reports.ReportColumns.UnifiedGroupActivity");
                    }
                }
            }
            
            public static partial class ReportDescription {
                
                public static string AccessRequests {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.AccessRequests");
                    }
                }
                
                public static string AllFarmUsers {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.AllFarmUsers");
                    }
                }
                
                public static string AllSitesAnalyticsReport {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.AllSitesAnalyticsReport");
                    }
                }
                
                public static string AllSiteUsers {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.AllSiteUsers");
                    }
                }
                
                public static string AllUsers {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.AllUsers");
                    }
                }
                
                public static string AuditOverview {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.AuditOverview");
                    }
                }
                
                public static string AuditOverviewReport {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.AuditOverviewReport");
                    }
                }
                
                public static string ConversationInteractionsDetailsDescription {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.ConversationInteractionsDetailsDescription");
                    }
                }
                
                public static string CustomizedDefaultPermissionLevels {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.CustomizedDefaultPermissionLevels");
                    }
                }
                
                public static string DepartmentActivityReport {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.DepartmentActivityReport");
                    }
                }
                
                public static string DirectlyAssignedPermissions {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.DirectlyAssignedPermissions");
                    }
                }
                
                public static string ExchangeReport {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.ExchangeReport");
                    }
                }
                
                public static string ExternallySharedContentHierarchy {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.ExternallySharedContentHierarchy");
                    }
                }
                
                public static string ExternalSharingSettings {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.ExternalSharingSettings");
                    }
                }
                
                public static string FileAndPageActivitiesReport {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.FileAndPageActivitiesReport");
                    }
                }
                
                public static string GovernanceInactiveContentUnresolved {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.GovernanceInactiveContentUnresolved");
                    }
                }
                
                public static string GroupAccessDetails {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.GroupAccessDetails");
                    }
                }
                
                public static string GroupMemberships {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.GroupMemberships");
                    }
                }
                
                public static string GroupsWithDisabledOwners {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.GroupsWithDisabledOwners");
                    }
                }
                
                public static string GroupsWithoutPermissions {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.GroupsWithoutPermissions");
                    }
                }
                
                public static string GroupsWithoutUsers {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.GroupsWithoutUsers");
                    }
                }
                
                public static string IdenticalSpGroups {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.IdenticalSpGroups");
                    }
                }
                
                public static string InactiveContentReport {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.InactiveContentReport");
                    }
                }
                
                public static string InactiveLicenses {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.InactiveLicenses");
                    }
                }
                
                public static string LargeListsReport {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.LargeListsReport");
                    }
                }
                
                public static string LicensesDistribution {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.LicensesDistribution");
                    }
                }
                
                public static string LicensesOverview {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.LicensesOverview");
                    }
                }
                
                public static string LicensesUsageByService {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.LicensesUsageByService");
                    }
                }
                
                public static string ListsWithUniquelySecuredItems {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.ListsWithUniquelySecuredItems");
                    }
                }
                
                public static string MeetingInteractionsDetailsDescription {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.MeetingInteractionsDetailsDescription");
                    }
                }
                
                public static string MemberOf {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.MemberOf");
                    }
                }
                
                public static string MFAReport {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.MFAReport");
                    }
                }
                
                public static string MostPopularContentDetailsDescription {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.MostPopularContentDetailsDescription");
                    }
                }
                
                public static string NetworkInteractionDetailsDescription {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.NetworkInteractionDetailsDescription");
                    }
                }
                
                public static string NumberOfUsersPerSite {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.NumberOfUsersPerSite");
                    }
                }
                
                public static string OneDriveSharedItems {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.OneDriveSharedItems");
                    }
                }
                
                public static string OneDrivesWithGuests {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.OneDrivesWithGuests");
                    }
                }
                
                public static string OrphanedOneDrives {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.OrphanedOneDrives");
                    }
                }
                
                public static string OrphanedResources {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.OrphanedResources");
                    }
                }
                
                public static string OrphanedTeams {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.OrphanedTeams");
                    }
                }
                
                public static string OrphanedUnifiedGroups {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.OrphanedUnifiedGroups");
                    }
                }
                
                public static string OrphanedUsers {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.OrphanedUsers");
                    }
                }
                
                public static string PermissionLevelUsage {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.PermissionLevelUsage");
                    }
                }
                
                public static string PermissionsMatrix {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.PermissionsMatrix");
                    }
                }
                
                public static string PermissionsReportsAnonymousAccessLinks {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.PermissionsReportsAnonymousAccessLinks");
                    }
                }
                
                public static string PermissionsReportsExternallySharedContent {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.PermissionsReportsExternallySharedContent");
                    }
                }
                
                public static string PermissionsReportsExternalUsers {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.PermissionsReportsExternalUsers");
                    }
                }
                
                public static string SharepointAnalyticsDashboardDetailsDescription {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.SharepointAnalyticsDashboardDetailsDescription");
                    }
                }
                
                public static string SharePointGroups {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.SharePointGroups");
                    }
                }
                
                public static string SharingLinksTreeReport {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.SharingLinksTreeReport");
                    }
                }
                
                public static string SiteCollectionsWithDisabledOwner {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.SiteCollectionsWithDisabledOwner");
                    }
                }
                
                public static string SitePermissionsActivitiesReport {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.SitePermissionsActivitiesReport");
                    }
                }
                
                public static string SiteStructure {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.SiteStructure");
                    }
                }
                
                public static string TeamLevelSettings {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.TeamLevelSettings");
                    }
                }
                
                public static string TeamsWithGuests {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.TeamsWithGuests");
                    }
                }
                
                public static string TeamsWithPrivateChannels {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.TeamsWithPrivateChannels");
                    }
                }
                
                public static string UnifiedGroupsWithGuests {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.UnifiedGroupsWithGuests");
                    }
                }
                
                public static string UniquelySecuredListItems {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.UniquelySecuredListItems");
                    }
                }
                
                public static string UniquePermissionsReport {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.UniquePermissionsReport");
                    }
                }
                
                public static string UserAccessOverview {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.UserAccessOverview");
                    }
                }
                
                public static string UserActivitiesReport {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.UserActivitiesReport");
                    }
                }
                
                public static string UserActivityReport {
                    get {
                        return AppResources.GetString("Reports.ReportDescription.UserActivityReport");
                    }
                }
            }
        }
    }
}
