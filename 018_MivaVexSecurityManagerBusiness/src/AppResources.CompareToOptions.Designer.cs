namespace MivaVex.SecurityManager.Business {
    using MivaVex.Standard.Extensions;
    
    
    /// <summary>
    ///    A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class AppResources {
        
        
        public static partial class Compare {

            public static partial class Xml {

                public static string XmlSyntaxError(object faultingConfig)
                    => AppResources.GetString("Compare.Xml.XmlSyntaxError").FormatWith(faultingConfig);
            }
        }

        public static class CompareWizard {

            public static string CannotCompareSPOAndOnPrem {
                get {
                    return GetString("CompareWizard.CannotCompareSPOAndOnPrem");
                }
            }

            public static string ChooseWhichToCompare {
                get {
                    return GetString("CompareWizard.ChooseWhichToCompare");
                }
            }

            public static string CompareTypeNotSupportedSPO {
                get {
                    return GetString("CompareWizard.CompareTypeNotSupportedSPO");
                }
            }
        }

        public static class ConfigurationWizard {

            public static string ProvidedDatabase {
                get {
                    return GetString("ConfigurationWizard.ProvidedDatabase");
                }
            }
        }

        public static class Crawling {

            public static string CAMLQueryLimit(object arg0)
                => AppResources.GetString("Crawling.CAMLQueryLimit").FormatWith(arg0);

            public static string CAMLQueryLimitWarningTitle {
                get {
                    return GetString("Crawling.CAMLQueryLimitWarningTitle");
                }
            }

            public static string Target {
                get {
                    return GetString("Crawling.Target");
                }
            }

            public static class CrawlScope {

                public static string ListItems {
                    get {
                        return GetString("Crawling.CrawlScope.ListItems");
                    }
                }

                public static string Lists {
                    get {
                        return GetString("Crawling.CrawlScope.Lists");
                    }
                }

                public static string ListShort {
                    get {
                        return GetString("Crawling.CrawlScope.ListShort");
                    }
                }

                public static string SiteCollection {
                    get {
                        return GetString("Crawling.CrawlScope.SiteCollection");
                    }
                }

                public static string SubSite {
                    get {
                        return GetString("Crawling.CrawlScope.SubSite");
                    }
                }

                public static string SubsiteShort {
                    get {
                        return GetString("Crawling.CrawlScope.SubsiteShort");
                    }
                }

                public static string WebApplication {
                    get {
                        return GetString("Crawling.CrawlScope.WebApplication");
                    }
                }

                public static string WebApplicationGovKit {
                    get {
                        return GetString("Crawling.CrawlScope.WebApplicationGovKit");
                    }
                }

                public static class Descriptions {

                    public static string Farm {
                        get {
                            return GetString("Crawling.CrawlScope.Descriptions.Farm");
                        }
                    }

                    public static string List {
                        get {
                            return GetString("Crawling.CrawlScope.Descriptions.List");
                        }
                    }

                    public static string SiteCollection {
                        get {
                            return GetString("Crawling.CrawlScope.Descriptions.SiteCollection");
                        }
                    }

                    public static string Subsite {
                        get {
                            return GetString("Crawling.CrawlScope.Descriptions.Subsite");
                        }
                    }

                    public static string WebApplication {
                        get {
                            return GetString("Crawling.CrawlScope.Descriptions.WebApplication");
                        }
                    }
                }
            }
        }

        public static class Database {

            public static string CanNotChangeDefaultConnection(object arg0)
                => AppResources.GetString("Database.CanNotChangeDefaultConnection").FormatWith(arg0);

            public static string DatabaseConnectionNameTooltip {
                get {
                    return GetString("Database.DatabaseConnectionNameTooltip");
                }
            }

            public static string DatabaseNotConfigured {
                get {
                    return GetString("Database.DatabaseNotConfigured");
                }
            }

            public static string DefaultConnectionRequired(object arg0)
                => AppResources.GetString("Database.DefaultConnectionRequired").FormatWith(arg0);

            public static string DeleteDatabaseConnection {
                get {
                    return GetString("Database.DeleteDatabaseConnection");
                }
            }

            public static string QuicklySwitchDatabases(object arg0)
                => AppResources.GetString("Database.QuicklySwitchDatabases").FormatWith(arg0);

            public static string SwitchingDatabaseContext {
                get {
                    return GetString("Database.SwitchingDatabaseContext");
                }
            }

            public static string TestDatabaseConnectionDescription(object arg0)
                => AppResources.GetString("Database.TestDatabaseConnectionDescription").FormatWith(arg0);

            public static string ThisFeatureRequiresADatabase {
                get {
                    return GetString("Database.ThisFeatureRequiresADatabase");
                }
            }

            public static string UnableToDeleteActiveConnection {
                get {
                    return GetString("Database.UnableToDeleteActiveConnection");
                }
            }

            public static string ValidatingDatabase {
                get {
                    return GetString("Database.ValidatingDatabase");
                }
            }

            public static class Embedded {

                public static string ResetOperationConfirmation {
                    get {
                        return GetString("Database.Embedded.ResetOperationConfirmation");
                    }
                }

                public static string ResetOperationFailure {
                    get {
                        return GetString("Database.Embedded.ResetOperationFailure");
                    }
                }

                public static string ResetOperationNotAvailable {
                    get {
                        return GetString("Database.Embedded.ResetOperationNotAvailable");
                    }
                }

                public static string ResetOperationSuccess {
                    get {
                        return GetString("Database.Embedded.ResetOperationSuccess");
                    }
                }
            }

            public static class Installation {

                public static string AnErrorHasOccuredWhileConnectingTo {
                    get {
                        return GetString("Database.Installation.AnErrorHasOccuredWhileConnectingTo");
                    }
                }

                public static string TheDatabaseYouAreTryingToUpgrade {
                    get {
                        return GetString("Database.Installation.TheDatabaseYouAreTryingToUpgrade");
                    }
                }
            }

            public static class TestDatabaseConnectionOperation {

                public static string CheckingDatabaseVersionCompatibility {
                    get {
                        return GetString("Database.TestDatabaseConnectionOperation.CheckingDatabaseVersionCompatibility");
                    }
                }

                public static string ConnectingToDatabase {
                    get {
                        return GetString("Database.TestDatabaseConnectionOperation.ConnectingToDatabase");
                    }
                }

                public static string ConnectionNameDefaultIsReserved {
                    get {
                        return GetString("Database.TestDatabaseConnectionOperation.ConnectionNameDefaultIsReserved");
                    }
                }

                public static string ConnectionNameIsRequired {
                    get {
                        return GetString("Database.TestDatabaseConnectionOperation.ConnectionNameIsRequired");
                    }
                }

                public static string ConnectionNameMustBeUnique {
                    get {
                        return GetString("Database.TestDatabaseConnectionOperation.ConnectionNameMustBeUnique");
                    }
                }

                public static string DatabaseVersionIsCompatibile {
                    get {
                        return GetString("Database.TestDatabaseConnectionOperation.DatabaseVersionIsCompatibile");
                    }
                }

                public static string ErrorCheckingDatabaseVersionCompatibility {
                    get {
                        return GetString("Database.TestDatabaseConnectionOperation.ErrorCheckingDatabaseVersionCompatibility");
                    }
                }

                public static string ErrorVerifyingPermissions {
                    get {
                        return GetString("Database.TestDatabaseConnectionOperation.ErrorVerifyingPermissions");
                    }
                }

                public static string ErrorWhileConnectingToDatabase {
                    get {
                        return GetString("Database.TestDatabaseConnectionOperation.ErrorWhileConnectingToDatabase");
                    }
                }

                public static string NewerDatabaseDescription(object arg0, object arg1)
                    => AppResources.GetString("Database.TestDatabaseConnectionOperation.NewerDatabaseDescription").FormatWith(arg0, arg1);

                public static string OlderDatabaseDescription(object arg0, object arg1)
                    => AppResources.GetString("Database.TestDatabaseConnectionOperation.OlderDatabaseDescription").FormatWith(arg0, arg1);

                public static string PermissionsGrantedToConnectToDatabase {
                    get {
                        return GetString("Database.TestDatabaseConnectionOperation.PermissionsGrantedToConnectToDatabase");
                    }
                }

                public static string SuccessfullyConnectedToDatabase {
                    get {
                        return GetString("Database.TestDatabaseConnectionOperation.SuccessfullyConnectedToDatabase");
                    }
                }

                public static string VerifyingPermissions {
                    get {
                        return GetString("Database.TestDatabaseConnectionOperation.VerifyingPermissions");
                    }
                }
            }
        }

        public static class DatabaseReports {

            public static string ChangesWereMadeToSomeDatabases {
                get {
                    return GetString("DatabaseReports.ChangesWereMadeToSomeDatabases");
                }
            }
        }

        public static class DeadDocumentsReport {

            public static string AuthorAccountIsDisabledInAD {
                get {
                    return GetString("DeadDocumentsReport.AuthorAccountIsDisabledInAD");
                }
            }

            public static string AuthorNoLongerExistsInAD {
                get {
                    return GetString("DeadDocumentsReport.AuthorNoLongerExistsInAD");
                }
            }

            public static string AuthorNotExisting {
                get {
                    return GetString("DeadDocumentsReport.AuthorNotExisting");
                }
            }

            public static string AuthorWithoutPermissions {
                get {
                    return GetString("DeadDocumentsReport.AuthorWithoutPermissions");
                }
            }
        }

        public static class Documentation {

            public static string AUnexpectedErrorOccurredWhileTryingTo {
                get {
                    return GetString("Documentation.AUnexpectedErrorOccurredWhileTryingTo");
                }
            }

            public static string ExcellTrialVersionWarning {
                get {
                    return GetString("Documentation.ExcellTrialVersionWarning");
                }
            }

            public static string SnapshotCreatedOn {
                get {
                    return GetString("Documentation.SnapshotCreatedOn");
                }
            }

            public static string YouNeedToSaveTheDataBefore {
                get {
                    return GetString("Documentation.YouNeedToSaveTheDataBefore");
                }
            }
        }

        public static class Errors {

            public static string CouldNotOpenLinkItemNotFound(object arg0)
                => AppResources.GetString("Errors.CouldNotOpenLinkItemNotFound").FormatWith(arg0);

            public static string InvalidRuntimeConfigurationInTheConfigFile(object arg0)
                => AppResources.GetString("Errors.InvalidRuntimeConfigurationInTheConfigFile").FormatWith(arg0);

            public static string ReadRegistry {
                get {
                    return GetString("Errors.ReadRegistry");
                }
            }

            public static string UnaccessibleFolder(object arg0, object arg1)
                => AppResources.GetString("Errors.UnaccessibleFolder").FormatWith(arg0, arg1);
        }

        public static class Export {

            public static string DifferencesTrial {
                get {
                    return GetString("Export.DifferencesTrial");
                }
            }

            public static string Trial {
                get {
                    return GetString("Export.Trial");
                }
            }
        }

        public static class Filters {

            public static string FeaturesNotLoaded {
                get {
                    return GetString("Filters.FeaturesNotLoaded");
                }
            }

            public static string SetupErrorMessage {
                get {
                    return GetString("Filters.SetupErrorMessage");
                }
            }

            public static class AuditActionsFilter {

                public static string Description {
                    get {
                        return GetString("Filters.AuditActionsFilter.Description");
                    }
                }
            }
        }

        public static class HelpLink {

            public static string Caption {
                get {
                    return GetString("HelpLink.Caption");
                }
            }
        }

        public static class Licensing {

            public static string ActivationError {
                get {
                    return GetString("Licensing.ActivationError");
                }
            }

            public static string ConfirmDeactivate {
                get {
                    return GetString("Licensing.ConfirmDeactivate");
                }
            }

            public static string ConsultantInvalidComputer(object arg0, object arg1)
                => AppResources.GetString("Licensing.ConsultantInvalidComputer").FormatWith(arg0, arg1);

            public static string ConsultantInvalidUser {
                get {
                    return GetString("Licensing.ConsultantInvalidUser");
                }
            }

            public static string DeactiveCurrentLicenseFirst {
                get {
                    return GetString("Licensing.DeactiveCurrentLicenseFirst");
                }
            }

            public static string FarmCompareNotAvailable {
                get {
                    return GetString("Licensing.FarmCompareNotAvailable");
                }
            }

            public static string FeatureNotAvailableCurrentLicense {
                get {
                    return GetString("Licensing.FeatureNotAvailableCurrentLicense");
                }
            }

            public static string FeatureNotAvailableToConsultants {
                get {
                    return GetString("Licensing.FeatureNotAvailableToConsultants");
                }
            }

            public static string GenerateDocumentationNotAvailable {
                get {
                    return GetString("Licensing.GenerateDocumentationNotAvailable");
                }
            }

            public static string InvalidComputerMessage(object arg0, object arg1)
                => AppResources.GetString("Licensing.InvalidComputerMessage").FormatWith(arg0, arg1);

            public static string LicenseFileExtensionInvalid {
                get {
                    return GetString("Licensing.LicenseFileExtensionInvalid");
                }
            }

            public static string LicenseFileHasAnInvalidSignature {
                get {
                    return GetString("Licensing.LicenseFileHasAnInvalidSignature");
                }
            }

            public static string LicenseFileIsCorrupted {
                get {
                    return GetString("Licensing.LicenseFileIsCorrupted");
                }
            }

            public static string LicenseFileIsForADifferentVersion {
                get {
                    return GetString("Licensing.LicenseFileIsForADifferentVersion");
                }
            }

            public static string LicenseFileIsInvalid {
                get {
                    return GetString("Licensing.LicenseFileIsInvalid");
                }
            }

            public static string LicenseFileNotFound {
                get {
                    return GetString("Licensing.LicenseFileNotFound");
                }
            }

            public static string LicenseFileNotSelected {
                get {
                    return GetString("Licensing.LicenseFileNotSelected");
                }
            }

            public static string LicenseHasBeenDeactivated(object reason, object appName)
                => AppResources.GetString("Licensing.LicenseHasBeenDeactivated").FormatWith(reason, appName);

            public static string LicenseRenewedWarningBar {
                get {
                    return GetString("Licensing.LicenseRenewedWarningBar");
                }
            }

            public static string LicenseRestriction {
                get {
                    return GetString("Licensing.LicenseRestriction");
                }
            }

            public static string LicenseWasAutomaticallyRenewed {
                get {
                    return GetString("Licensing.LicenseWasAutomaticallyRenewed");
                }
            }

            public static string LicensingServerReturnedError(object arg0)
                => AppResources.GetString("Licensing.LicensingServerReturnedError").FormatWith(arg0);

            public static string LicensingServerUnavailable {
                get {
                    return GetString("Licensing.LicensingServerUnavailable");
                }
            }

            public static string MaxNumberOfDeactivationsExceeded(object arg0)
                => AppResources.GetString("Licensing.MaxNumberOfDeactivationsExceeded").FormatWith(arg0);

            public static string MonitoringIsNotAvailableToConsultants {
                get {
                    return GetString("Licensing.MonitoringIsNotAvailableToConsultants");
                }
            }

            public static string NoPrivilegesToTakeSnapshot {
                get {
                    return GetString("Licensing.NoPrivilegesToTakeSnapshot");
                }
            }

            public static string OnlyConsultantOrSiteForWorkstation(object arg0)
                => AppResources.GetString("Licensing.OnlyConsultantOrSiteForWorkstation").FormatWith(arg0);

            public static string OnlyLocalFarmAllowed {
                get {
                    return GetString("Licensing.OnlyLocalFarmAllowed");
                }
            }

            public static string PrivilegesRequired {
                get {
                    return GetString("Licensing.PrivilegesRequired");
                }
            }

            public static string PrivilegesRequiredToTakeSnapshot {
                get {
                    return GetString("Licensing.PrivilegesRequiredToTakeSnapshot");
                }
            }

            public static string RenewedIsAvailableText(object arg0)
                => AppResources.GetString("Licensing.RenewedIsAvailableText").FormatWith(arg0);

            public static string SharepointOnlineConnectionIsOnlyAvaliableWith {
                get {
                    return GetString("Licensing.SharepointOnlineConnectionIsOnlyAvaliableWith");
                }
            }

            public static string SQLFeatureNotAvailableToConsultants {
                get {
                    return GetString("Licensing.SQLFeatureNotAvailableToConsultants");
                }
            }

            public static string SuccessfullyCreatedTheFile {
                get {
                    return GetString("Licensing.SuccessfullyCreatedTheFile");
                }
            }

            public static string ThankYouForActivating(object arg0)
                => AppResources.GetString("Licensing.ThankYouForActivating").FormatWith(arg0);

            public static string TheLicenseOlderThan72H {
                get {
                    return GetString("Licensing.TheLicenseOlderThan72H");
                }
            }

            public static string ThisLicenseHasAlreadyExpired {
                get {
                    return GetString("Licensing.ThisLicenseHasAlreadyExpired");
                }
            }

            public static string TrialPeriodHasExpired {
                get {
                    return GetString("Licensing.TrialPeriodHasExpired");
                }
            }

            public static string TrialRestriction {
                get {
                    return GetString("Licensing.TrialRestriction");
                }
            }

            public static string UnableToAccessLocalFarm {
                get {
                    return GetString("Licensing.UnableToAccessLocalFarm");
                }
            }

            public static string UnableToReadFarmID(object arg0)
                => AppResources.GetString("Licensing.UnableToReadFarmID").FormatWith(arg0);

            public static string WorkstationOnSharePointMachine {
                get {
                    return GetString("Licensing.WorkstationOnSharePointMachine");
                }
            }

            public static string YourLicenseHasExpired {
                get {
                    return GetString("Licensing.YourLicenseHasExpired");
                }
            }

            public static string YourLicenseHasGoneStale {
                get {
                    return GetString("Licensing.YourLicenseHasGoneStale");
                }
            }

            public static string YourLicenseStatusHasBeenUpdated {
                get {
                    return GetString("Licensing.YourLicenseStatusHasBeenUpdated");
                }
            }
        }

        public static class Load {

            public static string AutomaticSnapshotHasFailed(object arg0)
                => AppResources.GetString("Load.AutomaticSnapshotHasFailed").FormatWith(arg0);

            public static string LoadingOnAServerIsOnlyAvailable {
                get {
                    return GetString("Load.LoadingOnAServerIsOnlyAvailable");
                }
            }

            public static string LoadingOnAWorkstationAvailability {
                get {
                    return GetString("Load.LoadingOnAWorkstationAvailability");
                }
            }

            public static string LoadingOnWorkstationServerFarm {
                get {
                    return GetString("Load.LoadingOnWorkstationServerFarm");
                }
            }

            public static string MaxTenantUsersToLoadError(object arg0, object arg1, object arg2)
                => AppResources.GetString("Load.MaxTenantUsersToLoadError").FormatWith(arg0, arg1, arg2);

            public static string MaxTenantUsersToLoadWarning(object arg0, object arg1)
                => AppResources.GetString("Load.MaxTenantUsersToLoadWarning").FormatWith(arg0, arg1);

            public static string NotASharePointServer {
                get {
                    return GetString("Load.NotASharePointServer");
                }
            }

            public static string SPDocKitServiceWorkstationOnlyAvailableToLicense(object arg0)
                => AppResources.GetString("Load.SPDocKitServiceWorkstationOnlyAvailableToLicense").FormatWith(arg0);

            public static string TheSnapshotSaveLocationIsEitherUnavailable {
                get {
                    return GetString("Load.TheSnapshotSaveLocationIsEitherUnavailable");
                }
            }

            public static string UnexpectedErrorWhileLoadingSiteCollectionsFrom {
                get {
                    return GetString("Load.UnexpectedErrorWhileLoadingSiteCollectionsFrom");
                }
            }

            public static class Permissions {

                public static string AnErrorOccurredWhileLoadingFarmAdministrators {
                    get {
                        return GetString("Load.Permissions.AnErrorOccurredWhileLoadingFarmAdministrators");
                    }
                }
            }
        }

        public static class MessageBox {

            public static string AnErrorOccuredWhileExportingTheData {
                get {
                    return GetString("MessageBox.AnErrorOccuredWhileExportingTheData");
                }
            }

            public static string AnErrorOccurredWhileExporting0Please(object arg0)
                => AppResources.GetString("MessageBox.AnErrorOccurredWhileExporting0Please").FormatWith(arg0);

            public static string AnErrorOccurredWhileExportingPleaseCheck {
                get {
                    return GetString("MessageBox.AnErrorOccurredWhileExportingPleaseCheck");
                }
            }

            public static string DocumentGenerationWasSuccessfullButThereWas {
                get {
                    return GetString("MessageBox.DocumentGenerationWasSuccessfullButThereWas");
                }
            }

            public static string DocumentGenerationWasSuccessfullButWeDetected {
                get {
                    return GetString("MessageBox.DocumentGenerationWasSuccessfullButWeDetected");
                }
            }

            public static string ErrorTitle {
                get {
                    return GetString("MessageBox.ErrorTitle");
                }
            }

            public static string Info {
                get {
                    return GetString("MessageBox.Info");
                }
            }

            public static string InformationTitle {
                get {
                    return GetString("MessageBox.InformationTitle");
                }
            }

            public static string MicrosoftWordIsNotInstalledForBest {
                get {
                    return GetString("MessageBox.MicrosoftWordIsNotInstalledForBest");
                }
            }

            public static string QuestionTitle {
                get {
                    return GetString("MessageBox.QuestionTitle");
                }
            }

            public static string TheInstalledMicrosoftWordIsNotCompatible {
                get {
                    return GetString("MessageBox.TheInstalledMicrosoftWordIsNotCompatible");
                }
            }

            public static string WarningTitle {
                get {
                    return GetString("MessageBox.WarningTitle");
                }
            }

            public static string YouAreAboutToRemoveAllSite(object arg0)
                => AppResources.GetString("MessageBox.YouAreAboutToRemoveAllSite").FormatWith(arg0);
        }

        public static class Monitoring {

            public static string NoAgentsAvailable {
                get {
                    return GetString("Monitoring.NoAgentsAvailable");
                }
            }

            public static string NoAgentsAvailableLocally {
                get {
                    return GetString("Monitoring.NoAgentsAvailableLocally");
                }
            }

            public static string PerformanceLicenseLimitation {
                get {
                    return GetString("Monitoring.PerformanceLicenseLimitation");
                }
            }

            public static string SPDocKitInsightsNotInstalled {
                get {
                    return GetString("Monitoring.SPDocKitInsightsNotInstalled");
                }
            }

            public static string ThereAreNoActiveAgentsAvailablePlease {
                get {
                    return GetString("Monitoring.ThereAreNoActiveAgentsAvailablePlease");
                }
            }
        }

        public static class OneDriveLiveReport {

            public static string AccessIsDenied {
                get {
                    return GetString("OneDriveLiveReport.AccessIsDenied");
                }
            }
        }

        public static partial class Options {

            public static string CompareOptionsInvalid {
                get {
                    return GetString("Options.CompareOptionsInvalid");
                }
            }

            public static string EmailSettingsInvalid {
                get {
                    return GetString("Options.EmailSettingsInvalid");
                }
            }

            public static string FarmLoadSettingsInvalid {
                get {
                    return GetString("Options.FarmLoadSettingsInvalid");
                }
            }

            public static string LoadTargetInvalid {
                get {
                    return GetString("Options.LoadTargetInvalid");
                }
            }

            public static string ProxyAddressInvalid {
                get {
                    return GetString("Options.ProxyAddressInvalid");
                }
            }

            public static string ProxySettingsInvalid {
                get {
                    return GetString("Options.ProxySettingsInvalid");
                }
            }

            public static string ReportOptionsInvalid {
                get {
                    return GetString("Options.ReportOptionsInvalid");
                }
            }

            public static string ServiceLoadSettingsInvalid {
                get {
                    return GetString("Options.ServiceLoadSettingsInvalid");
                }
            }

            public static string SubscriptionSettingsInvalid {
                get {
                    return GetString("Options.SubscriptionSettingsInvalid");
                }
            }

            public static class DataRetention {

                public static string PeriodValidationFailed(object days)
                    => AppResources.GetString("Options.DataRetention.PeriodValidationFailed").FormatWith(days);

                public static string ValidationFailed {
                    get {
                        return GetString("Options.DataRetention.ValidationFailed");
                    }
                }
            }

            public static class General {

                public static string OptionalRestartApplication(object arg0)
                    => AppResources.GetString("Options.General.OptionalRestartApplication").FormatWith(arg0);

                public static string OptionalRestartApplicationService(object arg0)
                    => AppResources.GetString("Options.General.OptionalRestartApplicationService").FormatWith(arg0);

                public static string RestartRequired {
                    get {
                        return GetString("Options.General.RestartRequired");
                    }
                }

                public static string VerboseLogging {
                    get {
                        return GetString("Options.General.VerboseLogging");
                    }
                }

                public static string VerboseLoggingTooltip(object arg0)
                    => AppResources.GetString("Options.General.VerboseLoggingTooltip").FormatWith(arg0);
            }

            public static class LoadPerformance {

                public static string Explanation(object application)
                    => AppResources.GetString("Options.LoadPerformance.Explanation").FormatWith(application);

                public static string Title {
                    get {
                        return GetString("Options.LoadPerformance.Title");
                    }
                }

                public static class SQL {

                    public static string AdvancedDatabaseOptionsInfo {
                        get {
                            return GetString("Options.LoadPerformance.SQL.AdvancedDatabaseOptionsInfo");
                        }
                    }

                    public static string BasicDatabaseOptionsInfo {
                        get {
                            return GetString("Options.LoadPerformance.SQL.BasicDatabaseOptionsInfo");
                        }
                    }
                }
            }

            public static partial class Subscriptions {

                public static string ConfigureEmail {
                    get {
                        return GetString("Options.Subscriptions.ConfigureEmail");
                    }
                }

                public static string DeliveryMethods {
                    get {
                        return GetString("Options.Subscriptions.DeliveryMethods");
                    }
                }

                public static string DocumentLibraryFolderUrl {
                    get {
                        return GetString("Options.Subscriptions.DocumentLibraryFolderUrl");
                    }
                }

                public static string EmailSettingsHeaderText {
                    get {
                        return GetString("Options.Subscriptions.EmailSettingsHeaderText");
                    }
                }

                public static string Enabled {
                    get {
                        return GetString("Options.Subscriptions.Enabled");
                    }
                }

                public static string FileShareLocation {
                    get {
                        return GetString("Options.Subscriptions.FileShareLocation");
                    }
                }

                public static string FileShareSettingsHeaderText {
                    get {
                        return GetString("Options.Subscriptions.FileShareSettingsHeaderText");
                    }
                }

                public static string Header {
                    get {
                        return GetString("Options.Subscriptions.Header");
                    }
                }

                public static string InvalidUrlPleaseInputAValidUrl {
                    get {
                        return GetString("Options.Subscriptions.InvalidUrlPleaseInputAValidUrl");
                    }
                }

                public static string SaveToFileShareEnabled {
                    get {
                        return GetString("Options.Subscriptions.SaveToFileShareEnabled");
                    }
                }

                public static string SaveToSharepointEnabled {
                    get {
                        return GetString("Options.Subscriptions.SaveToSharepointEnabled");
                    }
                }

                public static string SendTestSubscription {
                    get {
                        return GetString("Options.Subscriptions.SendTestSubscription");
                    }
                }

                public static string SharepointSaveSettingsHeaderText {
                    get {
                        return GetString("Options.Subscriptions.SharepointSaveSettingsHeaderText");
                    }
                }

                public static string TestSendError {
                    get {
                        return GetString("Options.Subscriptions.TestSendError");
                    }
                }

                public static string TestSendSuccess {
                    get {
                        return GetString("Options.Subscriptions.TestSendSuccess");
                    }
                }

                public static string TheEnteredUrlIsTooLong {
                    get {
                        return GetString("Options.Subscriptions.TheEnteredUrlIsTooLong");
                    }
                }

                public static string YouWillBeAbleToSaveToolTip {
                    get {
                        return GetString("Options.Subscriptions.YouWillBeAbleToSaveToolTip");
                    }
                }
            }
        }
    }
}
