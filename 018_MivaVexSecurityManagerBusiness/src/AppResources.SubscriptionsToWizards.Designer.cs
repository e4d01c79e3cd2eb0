namespace MivaVex.SecurityManager.Business {
    public partial class AppResources {
        
        public static partial class Subscriptions {
            
            public static partial class Sender {
                
                public static string AnErrorOccurredWhileGeneratingReport(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Sender.AnErrorOccurredWhileGeneratingReport"), arg0);
                }
                
                public static string AnErrorOccurredWhileSendingSubscription(object arg0, object arg1) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Sender.AnErrorOccurredWhileSendingSubscription"), arg0, arg1);
                }
                
                public static string CouldNotLoadReport(object arg0, object arg1) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Sender.CouldNotLoadReport"), arg0, arg1);
                }
                
                public static string CouldNotLoadReportData(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Sender.CouldNotLoadReportData"), arg0);
                }
                
                public static string ExportingReport(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Sender.ExportingReport"), arg0);
                }
                
                public static string FinishedGeneratingReportsForSubscription(object arg0, object arg1) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Sender.FinishedGeneratingReportsForSubscription"), arg0, arg1);
                }
                
                public static string FormatNotAvailableInTrial(object arg0, object arg1) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Sender.FormatNotAvailableInTrial"), arg0, arg1);
                }
                
                public static string GeneratingReport(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Sender.GeneratingReport"), arg0);
                }
                
                public static string GeneratingReportsForSubscription(object arg0, object arg1) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Sender.GeneratingReportsForSubscription"), arg0, arg1);
                }
                
                public static string NoData(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Sender.NoData"), arg0);
                }
                
                public static string NoDifferencesDetected(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Sender.NoDifferencesDetected"), arg0);
                }
                
                public static string NoErrorsOrWarnings(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Sender.NoErrorsOrWarnings"), arg0);
                }
                
                public static string ReportIsNotAvailableInTrial(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Sender.ReportIsNotAvailableInTrial"), arg0);
                }
                
                public static string ReportsAreNotAvailableInTrial(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Sender.ReportsAreNotAvailableInTrial"), arg0);
                }
                
                public static string ReportsWrongExportFormat(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Sender.ReportsWrongExportFormat"), arg0);
                }
                
                public static string ReportWillNotBeSent(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Sender.ReportWillNotBeSent"), arg0);
                }
                
                public static string SendingSubscriptionReports(object arg0, object arg1) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Sender.SendingSubscriptionReports"), arg0, arg1);
                }
                
                public static string SPDocKitIsSendingSubscriptions(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Sender.SPDocKitIsSendingSubscriptions"), arg0);
                }
                
                public static string SuccessfullyGeneratedReport(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Sender.SuccessfullyGeneratedReport"), arg0);
                }
                
                public static string SuccessfullySentSubscriptionReports(object arg0, object arg1) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Sender.SuccessfullySentSubscriptionReports"), arg0, arg1);
                }
                
                public static string ThereWasNoDataForTheFollowingReports(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Sender.ThereWasNoDataForTheFollowingReports"), arg0);
                }
                
                public static string ThrottledReportsMessage(object arg0, object arg1) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Sender.ThrottledReportsMessage"), arg0, arg1);
                }
                
                public static string ThrottlingLimitReachedMessage(object arg0, object arg1, object arg2) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Sender.ThrottlingLimitReachedMessage"), arg0, arg1, arg2);
                }
                
                public static string UnableToExportReport(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Sender.UnableToExportReport"), arg0);
                }
            }
            
            public static class Status {
                
                public static string ConfigureSubscriptions(object arg1, object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Status.ConfigureSubscriptions"), arg1, arg0);
                }
                
                public static string NotSupportedForOtherWorkstation {
                    get {
                        return AppResources.GetString("Subscriptions.Status.NotSupportedForOtherWorkstation");
                    }
                }
                
                public static string ServiceIsNotRunning(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Status.ServiceIsNotRunning"), arg0);
                }
                
                public static string ServiceIsNotRunningOnlyOneFarm(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Status.ServiceIsNotRunningOnlyOneFarm"), arg0);
                }
                
                public static string ServiceIsRunning(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Status.ServiceIsRunning"), arg0);
                }
                
                public static string ServiceIsRunningOnlyOneFarm(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Status.ServiceIsRunningOnlyOneFarm"), arg0);
                }
                
                public static string SubscriptionsAreDisabled {
                    get {
                        return AppResources.GetString("Subscriptions.Status.SubscriptionsAreDisabled");
                    }
                }
                
                public static string SubscriptionsAreDisabledOnlyOneFarm {
                    get {
                        return AppResources.GetString("Subscriptions.Status.SubscriptionsAreDisabledOnlyOneFarm");
                    }
                }
                
                public static string SubscriptionsAreEnabled {
                    get {
                        return AppResources.GetString("Subscriptions.Status.SubscriptionsAreEnabled");
                    }
                }
                
                public static string SubscriptionsAreEnabledOnlyOneFarm {
                    get {
                        return AppResources.GetString("Subscriptions.Status.SubscriptionsAreEnabledOnlyOneFarm");
                    }
                }
                
                public static string UnexpectedErrorOccurred {
                    get {
                        return AppResources.GetString("Subscriptions.Status.UnexpectedErrorOccurred");
                    }
                }
                
                public static string UseConfigurationWizardRemote(object arg0, object arg1, object arg2) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Status.UseConfigurationWizardRemote"), arg0, arg1, arg2);
                }
                
                public static string UseTheConfigurationWizard(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Subscriptions.Status.UseTheConfigurationWizard"), arg0);
                }
            }
            
            public static class SubscriptionEditor {
                
                public static string EmailDisabledTooltip {
                    get {
                        return AppResources.GetString("Subscriptions.SubscriptionEditor.EmailDisabledTooltip");
                    }
                }
                
                public static string PleaseEnsureAllFiltersSelectionsAreValid {
                    get {
                        return AppResources.GetString("Subscriptions.SubscriptionEditor.PleaseEnsureAllFiltersSelectionsAreValid");
                    }
                }
                
                public static string PleaseLoadTheRequiredInformationBeforeCreating {
                    get {
                        return AppResources.GetString("Subscriptions.SubscriptionEditor.PleaseLoadTheRequiredInformationBeforeCreating");
                    }
                }
                
                public static string PleaseSelectAtLeastOnePricipal {
                    get {
                        return AppResources.GetString("Subscriptions.SubscriptionEditor.PleaseSelectAtLeastOnePricipal");
                    }
                }
                
                public static string SaveToFileShareIsCurrentlyDisabled {
                    get {
                        return AppResources.GetString("Subscriptions.SubscriptionEditor.SaveToFileShareIsCurrentlyDisabled");
                    }
                }
                
                public static string SaveToSharepointIsCurrentlyDisabled {
                    get {
                        return AppResources.GetString("Subscriptions.SubscriptionEditor.SaveToSharepointIsCurrentlyDisabled");
                    }
                }
                
                public static string TheSelectedContentDisplayLevelMustBeTheSameOrLowerLevel {
                    get {
                        return AppResources.GetString("Subscriptions.SubscriptionEditor.TheSelectedContentDisplayLevelMustBeTheSameOrLowerLevel");
                    }
                }
            }
        }
        
        public static class TenantSiteCollectionsPicker {
            
            public static string AccessIsDenied {
                get {
                    return AppResources.GetString("TenantSiteCollectionsPicker.AccessIsDenied");
                }
            }
            
            public static string UnexpectedError {
                get {
                    return AppResources.GetString("TenantSiteCollectionsPicker.UnexpectedError");
                }
            }
        }
        
        public static class UI {
            
            public static string CloseButtonCaption {
                get {
                    return AppResources.GetString("UI.CloseButtonCaption");
                }
            }
            
            public static string ConnectivityProblems {
                get {
                    return AppResources.GetString("UI.ConnectivityProblems");
                }
            }
            
            public static string RuleAlreadyRunningMessage {
                get {
                    return AppResources.GetString("UI.RuleAlreadyRunningMessage");
                }
            }
            
            public static string ServiceHasStartedCrawlingSharePoint(object arg0) {
                return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("UI.ServiceHasStartedCrawlingSharePoint"), arg0);
            }
            
            public static string ServiceHasStartedExecutingTheSpecifiedRule(object arg0) {
                return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("UI.ServiceHasStartedExecutingTheSpecifiedRule"), arg0);
            }
            
            public static string ServiceIsNotRunning(object arg0) {
                return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("UI.ServiceIsNotRunning"), arg0);
            }
            
            public static string TakeSnapshot {
                get {
                    return AppResources.GetString("UI.TakeSnapshot");
                }
            }
            
            public static string TakeSnapshotActionMessage {
                get {
                    return AppResources.GetString("UI.TakeSnapshotActionMessage");
                }
            }
            
            public static string UnexpectedProblems {
                get {
                    return AppResources.GetString("UI.UnexpectedProblems");
                }
            }
            
            public static class BPSettingsDialog {
                
                public static string NoSettingsWarning {
                    get {
                        return AppResources.GetString("UI.BPSettingsDialog.NoSettingsWarning");
                    }
                }
                
                public static string NotBuiltInBestPractice {
                    get {
                        return AppResources.GetString("UI.BPSettingsDialog.NotBuiltInBestPractice");
                    }
                }
                
                public static string PleaseSelectABestPractice {
                    get {
                        return AppResources.GetString("UI.BPSettingsDialog.PleaseSelectABestPractice");
                    }
                }
            }
            
            public static class DetectSQLServersOperation {
                
                public static string DetectingAllSqlServers(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("UI.DetectSQLServersOperation.DetectingAllSqlServers"), arg0);
                }
            }
            
            public static class MonitoredSQLServers {
                
                public static string TryToAutomaticallyDetectSqlServers(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("UI.MonitoredSQLServers.TryToAutomaticallyDetectSqlServers"), arg0);
                }
            }
        }
        
        public static class ValidateAccount {
            
            public static string CanBeUsedToRun0(object arg0) {
                return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("ValidateAccount.CanBeUsedToRun0"), arg0);
            }
            
            public static string CannotBeUsedToRun0DueToWarning1(object arg0, object arg1) {
                return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("ValidateAccount.CannotBeUsedToRun0DueToWarning1"), arg0, arg1);
            }
            
            public static string UACTurnedOnCannotVerify(object arg0) {
                return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("ValidateAccount.UACTurnedOnCannotVerify"), arg0);
            }
            
            public static string UsernameEmpty(object arg0) {
                return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("ValidateAccount.UsernameEmpty"), arg0);
            }
        }
        
        public static class Validation {
            
            public static string FieldCanNotBeEmpty {
                get {
                    return AppResources.GetString("Validation.FieldCanNotBeEmpty");
                }
            }
            
            public static string RegexNotValid {
                get {
                    return AppResources.GetString("Validation.RegexNotValid");
                }
            }
        }
        
        public static class WarningMessage {
            
            public static string OnlyTheFirst0PrincipalsWereUsed(object arg0) {
                return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("WarningMessage.OnlyTheFirst0PrincipalsWereUsed"), arg0);
            }
            
            public static string OnlyTheFirst0SiteCollectionsAnd(object arg0, object arg1) {
                return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("WarningMessage.OnlyTheFirst0SiteCollectionsAnd"), arg0, arg1);
            }
            
            public static string OnlyTheFirst0SiteCollectionsWere(object arg0) {
                return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("WarningMessage.OnlyTheFirst0SiteCollectionsWere"), arg0);
            }
            
            public static string ReportScheduleDisabledMessage {
                get {
                    return AppResources.GetString("WarningMessage.ReportScheduleDisabledMessage");
                }
            }
            
            public static string ReportScheduleDisabledTitle {
                get {
                    return AppResources.GetString("WarningMessage.ReportScheduleDisabledTitle");
                }
            }
            
            public static class Throttling {
                
                public static string GenericMessage {
                    get {
                        return AppResources.GetString("WarningMessage.Throttling.GenericMessage");
                    }
                }
                
                public static string GenericTitle {
                    get {
                        return AppResources.GetString("WarningMessage.Throttling.GenericTitle");
                    }
                }
            }
        }
        
        public static class WebAppSelectionControl {
            
            public static string OnlyLoadDataForTheseTenants {
                get {
                    return AppResources.GetString("WebAppSelectionControl.OnlyLoadDataForTheseTenants");
                }
            }
            
            public static string OnlyLoadDataForTheseWebApps {
                get {
                    return AppResources.GetString("WebAppSelectionControl.OnlyLoadDataForTheseWebApps");
                }
            }
        }
        
        public static partial class Wizards {
            
            public static string PermissionManagementIsLimitedInTrial {
                get {
                    return AppResources.GetString("Wizards.PermissionManagementIsLimitedInTrial");
                }
            }
            
            public static string YouAreUsingPermissionManagementWhileIn {
                get {
                    return AppResources.GetString("Wizards.YouAreUsingPermissionManagementWhileIn");
                }
            }
            
            public static string YouHave0ActionsLeft(object arg0) {
                return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Wizards.YouHave0ActionsLeft"), arg0);
            }
            
            public static string YouHaveNoMoreActionsLeftIn {
                get {
                    return AppResources.GetString("Wizards.YouHaveNoMoreActionsLeftIn");
                }
            }
            
            public static class AutoSPInstaller {
                
                public static string AddToLocalAdminTooltip {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.AddToLocalAdminTooltip");
                    }
                }
                
                public static string AddToLocalTooltipTitle {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.AddToLocalTooltipTitle");
                    }
                }
                
                public static string AddUrlsToHostTooltip {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.AddUrlsToHostTooltip");
                    }
                }
                
                public static string AddUrlsToHostTooltipTitle {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.AddUrlsToHostTooltipTitle");
                    }
                }
                
                public static string AutoLogonTooltip {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.AutoLogonTooltip");
                    }
                }
                
                public static string AutoLogonTooltipTitle {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.AutoLogonTooltipTitle");
                    }
                }
                
                public static string CrawlAccountTooltip {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.CrawlAccountTooltip");
                    }
                }
                
                public static string CrawlAccountTooltipTitle {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.CrawlAccountTooltipTitle");
                    }
                }
                
                public static string DataDirectoryTooltip {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.DataDirectoryTooltip");
                    }
                }
                
                public static string DataDirectoryToolTipTitle {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.DataDirectoryToolTipTitle");
                    }
                }
                
                public static string DisableCertificateTooltip {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.DisableCertificateTooltip");
                    }
                }
                
                public static string DisableCertificateTooltipTitle {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.DisableCertificateTooltipTitle");
                    }
                }
                
                public static string DisableIeEnhancedTooltip {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.DisableIeEnhancedTooltip");
                    }
                }
                
                public static string DisableIeEnhancedTooltipTitle {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.DisableIeEnhancedTooltipTitle");
                    }
                }
                
                public static string DisableLoopbackCheckTooltip {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.DisableLoopbackCheckTooltip");
                    }
                }
                
                public static string DisableLoopbackCheckTooltipTitle {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.DisableLoopbackCheckTooltipTitle");
                    }
                }
                
                public static string DisableUnusedServicesTooltip {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.DisableUnusedServicesTooltip");
                    }
                }
                
                public static string DisableUnusedServicesTooltipTitle {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.DisableUnusedServicesTooltipTitle");
                    }
                }
                
                public static string EnterYourPassphraseHere {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.EnterYourPassphraseHere");
                    }
                }
                
                public static string EnterYourPasswordHere {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.EnterYourPasswordHere");
                    }
                }
                
                public static string EnvironmentNameToolTip {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.EnvironmentNameToolTip");
                    }
                }
                
                public static string EnvironmentNameToolTipTitle {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.EnvironmentNameToolTipTitle");
                    }
                }
                
                public static string ExcelUnattendedAccountTooltipTitle {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.ExcelUnattendedAccountTooltipTitle");
                    }
                }
                
                public static string FarmAccountPasswordTooltip {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.FarmAccountPasswordTooltip");
                    }
                }
                
                public static string FarmAccountUsernameTooltip {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.FarmAccountUsernameTooltip");
                    }
                }
                
                public static string FarmPassphraseTooltip {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.FarmPassphraseTooltip");
                    }
                }
                
                public static string FarmPassphraseTooltipTitle {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.FarmPassphraseTooltipTitle");
                    }
                }
                
                public static string InputAccountInDomainUsernameFormat {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.InputAccountInDomainUsernameFormat");
                    }
                }
                
                public static string InstalDirectoryToolTip {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.InstalDirectoryToolTip");
                    }
                }
                
                public static string InstallationAccountPasswordTooltip {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.InstallationAccountPasswordTooltip");
                    }
                }
                
                public static string InstallationDirectoryToolTipTitle {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.InstallationDirectoryToolTipTitle");
                    }
                }
                
                public static string LeaveInLocalAdminTooltip {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.LeaveInLocalAdminTooltip");
                    }
                }
                
                public static string LeaveInLocalAdminTooltipTitle {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.LeaveInLocalAdminTooltipTitle");
                    }
                }
                
                public static string ManagedAccountError {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.ManagedAccountError");
                    }
                }
                
                public static string ManagedAccountNotFound {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.ManagedAccountNotFound");
                    }
                }
                
                public static string ManagedAccountsSharepointNotDetected {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.ManagedAccountsSharepointNotDetected.");
                    }
                }
                
                public static string NotOnSharepointServer {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.NotOnSharepointServer");
                    }
                }
                
                public static string ParallelInstallTooltip {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.ParallelInstallTooltip");
                    }
                }
                
                public static string ParallelInstallTooltipTitle {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.ParallelInstallTooltipTitle");
                    }
                }
                
                public static string PasswordCrawlAccountTooltip {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.PasswordCrawlAccountTooltip");
                    }
                }
                
                public static string PasswordNeedsToContainOneUpperCase {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.PasswordNeedsToContainOneUpperCase");
                    }
                }
                
                public static string PasswordUnattendedAccountTooltip {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.PasswordUnattendedAccountTooltip");
                    }
                }
                
                public static string PerformancepointUnattendedAccountTooltipTitle {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.PerformancepointUnattendedAccountTooltipTitle");
                    }
                }
                
                public static string PidKeyTooltip {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.PidKeyTooltip");
                    }
                }
                
                public static string PleaseInputValidPidKey {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.PleaseInputValidPidKey");
                    }
                }
                
                public static string PortTooltip {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.PortTooltip");
                    }
                }
                
                public static string PortTooltipTitle {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.PortTooltipTitle");
                    }
                }
                
                public static string RemoteInstallTooltip {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.RemoteInstallTooltip");
                    }
                }
                
                public static string RemoteInstallTooltipTitle {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.RemoteInstallTooltipTitle");
                    }
                }
                
                public static string ShareNameTooltip {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.ShareNameTooltip");
                    }
                }
                
                public static string ShareNameTooltipTitle {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.ShareNameTooltipTitle");
                    }
                }
                
                public static string StartProfileSyncTooltipTitle {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.StartProfileSyncTooltipTitle");
                    }
                }
                
                public static string StartProfilySyncTooltip {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.StartProfilySyncTooltip");
                    }
                }
                
                public static string TargetNameIsRequired {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.TargetNameIsRequired");
                    }
                }
                
                public static string UnattendedAccountTooltip {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.UnattendedAccountTooltip");
                    }
                }
                
                public static string VisioUnattendedAccountTooltipTitle {
                    get {
                        return AppResources.GetString("Wizards.AutoSPInstaller.VisioUnattendedAccountTooltipTitle");
                    }
                }
                
                public static class ProductKey {
                    
                    public static string ToolTipText {
                        get {
                            return AppResources.GetString("Wizards.AutoSPInstaller.ProductKey.ToolTipText");
                        }
                    }
                    
                    public static string ToolTipTitle {
                        get {
                            return AppResources.GetString("Wizards.AutoSPInstaller.ProductKey.ToolTipTitle");
                        }
                    }
                }
            }
            
            public static partial class ConfigurationWizard {
                
                public static string ChooseIfADatabaseWillBeUsed {
                    get {
                        return AppResources.GetString("Wizards.ConfigurationWizard.ChooseIfADatabaseWillBeUsed");
                    }
                }
                
                public static string ComplexDatabaseUpgrade(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Wizards.ConfigurationWizard.ComplexDatabaseUpgrade"), arg0);
                }
                
                public static string ConfigurationWizardCannotBeUsedBecause0(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Wizards.ConfigurationWizard.ConfigurationWizardCannotBeUsedBecause0"), arg0);
                }
                
                public static string DatabaseAlreadyExistsChooseAnother(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Wizards.ConfigurationWizard.DatabaseAlreadyExistsChooseAnother"), arg0);
                }
                
                public static string DatabaseAlreadyExistsOverwrite(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Wizards.ConfigurationWizard.DatabaseAlreadyExistsOverwrite"), arg0);
                }
                
                public static string DatabaseDoesNotExist {
                    get {
                        return AppResources.GetString("Wizards.ConfigurationWizard.DatabaseDoesNotExist");
                    }
                }
                
                public static string DatabaseUpgradeWorkstationMultiFarm {
                    get {
                        return AppResources.GetString("Wizards.ConfigurationWizard.DatabaseUpgradeWorkstationMultiFarm");
                    }
                }
                
                public static string DatabaseUpgradeWorkstationMultiFarmAndStopServices(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Wizards.ConfigurationWizard.DatabaseUpgradeWorkstationMultiFarmAndStopServices"), arg0);
                }
                
                public static string DbOwnerRequired(object arg0, object arg1) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Wizards.ConfigurationWizard.DbOwnerRequired"), arg0, arg1);
                }
                
                public static string LargeDatabaseUpgradeToV7(object arg0, object arg1) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Wizards.ConfigurationWizard.LargeDatabaseUpgradeToV7"), arg0, arg1);
                }
                
                public static string LocalSystemAccountTooltip {
                    get {
                        return AppResources.GetString("Wizards.ConfigurationWizard.LocalSystemAccountTooltip");
                    }
                }
                
                public static string LoginFailedToTheDatabase(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Wizards.ConfigurationWizard.LoginFailedToTheDatabase"), arg0);
                }
                
                public static string PleaseBackupDatabase {
                    get {
                        return AppResources.GetString("Wizards.ConfigurationWizard.PleaseBackupDatabase");
                    }
                }
                
                public static string PleaseBackupDatabaseAndStopServices(object arg0) {
                    return Standard.Extensions.StringExtensions.FormatWith(AppResources.GetString("Wizards.ConfigurationWizard.PleaseBackupDatabaseAndStopServices"), arg0);
                }
            }
        }
    }
}
