namespace MivaVex.SecurityManager.Business {
    using System;
    using MivaVex.Standard.Extensions;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class AppResources {
        
        public static partial class ApplicationSettings {
            
            /// <summary>
            ///   Looks up a localized string similar to The file you are uploading has an invalid format..
            /// </summary>
            public static string SettingsPackageValidationMessage {
                get {
                    return AppResources.GetString("ApplicationSettings.SettingsPackageValidationMessage");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to SPDocKit allows you to save your current settings configuration and load it on another computer..
            /// </summary>
            public static string ToolDescription {
                get {
                    return AppResources.GetString("ApplicationSettings.ToolDescription");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Settings.
            /// </summary>
            public static string ToolTitle {
                get {
                    return AppResources.GetString("ApplicationSettings.ToolTitle");
                }
            }
        }
        
        public static class BackstageConfigControl {
            
            /// <summary>
            ///   Looks up a localized string similar to Last updated today.
            /// </summary>
            public static string LastUpdatedToday {
                get {
                    return AppResources.GetString("BackstageConfigControl.LastUpdatedToday");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Last updated yesterday.
            /// </summary>
            public static string LastUpdatedYesterday {
                get {
                    return AppResources.GetString("BackstageConfigControl.LastUpdatedYesterday");
                }
            }
        }
        
        public static class BestPracticeReports {
            
            /// <summary>
            ///   Looks up a localized string similar to AD valid logins overlaps number/character.
            /// </summary>
            public static string AdValidLoginsDescription {
                get {
                    return AppResources.GetString("BestPracticeReports.AdValidLoginsDescription");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to After AppFabric and SharePoint are installed on your server, you must run the respective AppFabric and SharePoint configuration engines..
            /// </summary>
            public static string AfterAppfabricAndSharepointAreInstalledOn {
                get {
                    return AppResources.GetString("BestPracticeReports.AfterAppfabricAndSharepointAreInstalledOn");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Each SQL Agent Job should have an owner.
            /// </summary>
            public static string AgentJobOwnerDescription {
                get {
                    return AppResources.GetString("BestPracticeReports.AgentJobOwnerDescription");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to App Domain and App Prefix should both be set to a unique value, but shorter than 15 characters..
            /// </summary>
            public static string AppDomainAndAppPrefixShouldBoth {
                get {
                    return AppResources.GetString("BestPracticeReports.AppDomainAndAppPrefixShouldBoth");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Server machine name should not be exceeding 14 characters..
            /// </summary>
            public static string AServerMachineNameShouldNotBe {
                get {
                    return AppResources.GetString("BestPracticeReports.AServerMachineNameShouldNotBe");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to The Blocked Process Threshold should not be set to 0 (disabled) and should be no more than 60 seconds, with 30 recommended..
            /// </summary>
            public static string BlockedProcessThresholdDescription {
                get {
                    return AppResources.GetString("BestPracticeReports.BlockedProcessThresholdDescription");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to The cache cluster should be in a healthy state..
            /// </summary>
            public static string CacheClusterShouldBeInAHealthy {
                get {
                    return AppResources.GetString("BestPracticeReports.CacheClusterShouldBeInAHealthy");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Check if SharePoint is up to date..
            /// </summary>
            public static string CheckIfSharepointIsUpToDate {
                get {
                    return AppResources.GetString("BestPracticeReports.CheckIfSharepointIsUpToDate");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Checks if SQL server is up to date..
            /// </summary>
            public static string CheckIfSqlServerIsUpToDescription {
                get {
                    return AppResources.GetString("BestPracticeReports.CheckIfSqlServerIsUpToDescription");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Check that the farm has been fully backed up within the last seven days. Note that use of this report expects host is a SharePoint server and you are using the default trace log path..
            /// </summary>
            public static string CheckIfTheFarmHasBeenFullyBackedUp {
                get {
                    return AppResources.GetString("BestPracticeReports.CheckIfTheFarmHasBeenFullyBackedUp");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Check if the web.config files are using at least SharePoint 14 hive compatibilityLevel..
            /// </summary>
            public static string CheckIfTheWebConfigFilesAre {
                get {
                    return AppResources.GetString("BestPracticeReports.CheckIfTheWebConfigFilesAre");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Check if the web.config files are using a debug mode..
            /// </summary>
            public static string CheckIfTheWebConfigFilesAreDebug {
                get {
                    return AppResources.GetString("BestPracticeReports.CheckIfTheWebConfigFilesAreDebug");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Checks if all the installed service applications are started and running..
            /// </summary>
            public static string ChecksIfAllTheInstalledServiceApplications {
                get {
                    return AppResources.GetString("BestPracticeReports.ChecksIfAllTheInstalledServiceApplications");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Checks if block size equals blocksize and 64kb allocations are enabled..
            /// </summary>
            public static string ChecksIfBlockSizeEqualsBlocksizeAnd {
                get {
                    return AppResources.GetString("BestPracticeReports.ChecksIfBlockSizeEqualsBlocksizeAnd");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Checks if the language packs for all languages on the farm are installed..
            /// </summary>
            public static string ChecksIfTheLanguagePacksForAll {
                get {
                    return AppResources.GetString("BestPracticeReports.ChecksIfTheLanguagePacksForAll");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Checks if the product support lifecycle for installed software is listed..
            /// </summary>
            public static string ChecksIfTheProductSupportLifecycleFor {
                get {
                    return AppResources.GetString("BestPracticeReports.ChecksIfTheProductSupportLifecycleFor");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Checks if User Profile Service Application services are either all running or all stopped..
            /// </summary>
            public static string ChecksIfUserProfileServiceApplicationServices {
                get {
                    return AppResources.GetString("BestPracticeReports.ChecksIfUserProfileServiceApplicationServices");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Checks if you have installed multiple service applications of same type..
            /// </summary>
            public static string ChecksIfYouHaveInstalledMultipleService {
                get {
                    return AppResources.GetString("BestPracticeReports.ChecksIfYouHaveInstalledMultipleService");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Checks if your site collections are using a host-view and not a path-view..
            /// </summary>
            public static string ChecksIfYourSiteCollectionsAreUsing {
                get {
                    return AppResources.GetString("BestPracticeReports.ChecksIfYourSiteCollectionsAreUsing");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to The database backup volume should be used solely for backups and not as the storage location for other purposes such as logging..
            /// </summary>
            public static string DatabaseBackupVolumeDescription {
                get {
                    return AppResources.GetString("BestPracticeReports.DatabaseBackupVolumeDescription");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Database, transaction log, and tempdb data files should not share the same drive..
            /// </summary>
            public static string DatabaseFilesAndTransactionLogsShouldNot {
                get {
                    return AppResources.GetString("BestPracticeReports.DatabaseFilesAndTransactionLogsShouldNot");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Displays the services on servers that are running in recommended associations..
            /// </summary>
            public static string DisplaysTheServicesOnServersThatAre {
                get {
                    return AppResources.GetString("BestPracticeReports.DisplaysTheServicesOnServersThatAre");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Each tempdb file should be on a separate disk, or the fastest I/O disk subsystem possible..
            /// </summary>
            public static string EachTempdbFileShouldBeOnA {
                get {
                    return AppResources.GetString("BestPracticeReports.EachTempdbFileShouldBeOnA");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Farm has never been fully backed up..
            /// </summary>
            public static string FarmHasNeverBeenFullyBackedUp {
                get {
                    return AppResources.GetString("BestPracticeReports.FarmHasNeverBeenFullyBackedUp");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Ensure guest account does not have any unexpected permissions..
            /// </summary>
            public static string GuestPermissionDescription {
                get {
                    return AppResources.GetString("BestPracticeReports.GuestPermissionDescription");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Ignore Best Practice.
            /// </summary>
            public static string IgnoreBestPractice {
                get {
                    return AppResources.GetString("BestPracticeReports.IgnoreBestPractice");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to In order to use SharePoint Apps, SharePoint 365 must be configured for Server 2 Server Trust..
            /// </summary>
            public static string InOrderToUseSharepointAppsSharepoint {
                get {
                    return AppResources.GetString("BestPracticeReports.InOrderToUseSharepointAppsSharepoint");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Loopback check should be disabled on SharePoint servers to prevent 401 Unauthorized errors (unless SharePoint is configured to use NTLM on servers with the same host-name as the web application..
            /// </summary>
            public static string LoopbackCheckShouldBeDisabledOnSharepoint {
                get {
                    return AppResources.GetString("BestPracticeReports.LoopbackCheckShouldBeDisabledOnSharepoint");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Make sure the State Service is up..
            /// </summary>
            public static string MakeSureTheStateServiceIsUp {
                get {
                    return AppResources.GetString("BestPracticeReports.MakeSureTheStateServiceIsUp");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Max Degree of Parallelism (MAXDOP) should be set to a number that makes sense for your environment. For more information on setting this value see KB 2806535..
            /// </summary>
            public static string MaxDopDescription {
                get {
                    return AppResources.GetString("BestPracticeReports.MaxDopDescription");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Microsoft recommends that the cache size of the MOSS Search Server Proxy not exceed 60% of the total physical memory on the server..
            /// </summary>
            public static string MicrosoftRecommendsThatTheCacheSizeOf {
                get {
                    return AppResources.GetString("BestPracticeReports.MicrosoftRecommendsThatTheCacheSizeOf");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Number of content databases per web application should be between 1 and 200 (recommended 1 every 100,000 expected site collections)..
            /// </summary>
            public static string NumberOfContentDatabases {
                get {
                    return AppResources.GetString("BestPracticeReports.NumberOfContentDatabases");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to The number of site collections per content database should be no more than 10,000 (recommended 5,000)..
            /// </summary>
            public static string NumberOfSiteCollections {
                get {
                    return AppResources.GetString("BestPracticeReports.NumberOfSiteCollections");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to The number of web applications should be between 1 and 20..
            /// </summary>
            public static string NumberOfWebApplicationDescription {
                get {
                    return AppResources.GetString("BestPracticeReports.NumberOfWebApplicationDescription");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Office Web Apps should be on a separate server (recommended) or VM from other services..
            /// </summary>
            public static string OfficeWebAppsShouldBeOnA {
                get {
                    return AppResources.GetString("BestPracticeReports.OfficeWebAppsShouldBeOnA");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Report Not Available For SPO.
            /// </summary>
            public static string ReportNotAvailableForSPO {
                get {
                    return AppResources.GetString("BestPracticeReports.ReportNotAvailableForSPO");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Sandboxed Code Service is required to run sandboxed code..
            /// </summary>
            public static string SandboxedCodeServiceIsRequiredToRun {
                get {
                    return AppResources.GetString("BestPracticeReports.SandboxedCodeServiceIsRequiredToRun");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Search crawl account needs to have at least Retrieve people data for search crawlers permissions..
            /// </summary>
            public static string SearchCrawlAccountNeedsToHaveRetrieve {
                get {
                    return AppResources.GetString("BestPracticeReports.SearchCrawlAccountNeedsToHaveRetrieve");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Ensure that searches are configured and running..
            /// </summary>
            public static string SearchRunning {
                get {
                    return AppResources.GetString("BestPracticeReports.SearchRunning");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Select to ignore this best practice from every future reports..
            /// </summary>
            public static string SelectToIgnoreThisBestPractice {
                get {
                    return AppResources.GetString("BestPracticeReports.SelectToIgnoreThisBestPractice");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to SharePoint does not support batch compilation of server-side code-behind in .jpg, .aspx, .asmx, and .ashx pages..
            /// </summary>
            public static string SharepointDoesNotSupportBatchCompilationOf {
                get {
                    return AppResources.GetString("BestPracticeReports.SharepointDoesNotSupportBatchCompilationOf");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to SQL Agent Account is used solely to run SQL Agent Jobs.
            /// </summary>
            public static string SQLAgentAccountDescription {
                get {
                    return AppResources.GetString("BestPracticeReports.SQLAgentAccountDescription");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Use the Alias option when creating the service account. Note that this option requires entering the password as a command-line argument, which may be a security risk on your system..
            /// </summary>
            public static string SqlAliasDescription {
                get {
                    return AppResources.GetString("BestPracticeReports.SqlAliasDescription");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to SQL and Agent service accounts must have the minimum privileges required to run SQL Server..
            /// </summary>
            public static string SQLAndAgentServiceAccountsDescription {
                get {
                    return AppResources.GetString("BestPracticeReports.SQLAndAgentServiceAccountsDescription");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to SQL server max memory needs to be limited in order to prevent SQL server from consuming all the available memory in the OS. .
            /// </summary>
            public static string SQLServerMaxMemory {
                get {
                    return AppResources.GetString("BestPracticeReports.SQLServerMaxMemory");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Use a separate drive from the drive with the SharePoint databases..
            /// </summary>
            public static string TembDbSeparateDriveDescription {
                get {
                    return AppResources.GetString("BestPracticeReports.TembDbSeparateDriveDescription");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to The disk-based BLOB cache controls the cache hit count for disk-based caches: Very large disk caches may require hit counts in excess of 10. .
            /// </summary>
            public static string TheDiskBasedBlobCacheControlsThe {
                get {
                    return AppResources.GetString("BestPracticeReports.TheDiskBasedBlobCacheControlsThe");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Farm account should not be a group or built-in account..
            /// </summary>
            public static string TheFarmAccountShouldNotBeIn {
                get {
                    return AppResources.GetString("BestPracticeReports.TheFarmAccountShouldNotBeIn");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to The index location should not be on the SQL Server computer, because the Search service consumes significant processor and memory resources while crawling..
            /// </summary>
            public static string TheIndexLocationShouldNotBeOn {
                get {
                    return AppResources.GetString("BestPracticeReports.TheIndexLocationShouldNotBeOn");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to The Model db&apos;s Autogrowth should be in increments of 50M..
            /// </summary>
            public static string TheModeldbSAutogrowthShouldBeIn {
                get {
                    return AppResources.GetString("BestPracticeReports.TheModeldbSAutogrowthShouldBeIn");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to The Model db&apos;s initial size should be at least 100M..
            /// </summary>
            public static string TheModeldbSInitialSizeShouldBe {
                get {
                    return AppResources.GetString("BestPracticeReports.TheModeldbSInitialSizeShouldBe");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to The number of tempdb files should be 1/4 to 1/2 logical processors or cores, not to exceed 8 separate files. For more information on sizing the number of tempdb files see KB 2154845..
            /// </summary>
            public static string TheNumberOfTempdbFilesShouldBe {
                get {
                    return AppResources.GetString("BestPracticeReports.TheNumberOfTempdbFilesShouldBe");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to The pdf extension has to be added to the application config files before you are able to save and print the report..
            /// </summary>
            public static string ThePdfExtensionHasToBeAdded {
                get {
                    return AppResources.GetString("BestPracticeReports.ThePdfExtensionHasToBeAdded");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to These accounts should not be used for any other purpose..
            /// </summary>
            public static string TheseAccountsShouldOnlyBeUsedTo {
                get {
                    return AppResources.GetString("BestPracticeReports.TheseAccountsShouldOnlyBeUsedTo");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to The overall size of tempdb should be 20% of your largest equivalent database (recommended)..
            /// </summary>
            public static string TheSizeOfTempdbShouldBeAt {
                get {
                    return AppResources.GetString("BestPracticeReports.TheSizeOfTempdbShouldBeAt");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to To achieve the best results, you should use the disk-based caching in combination with BLOB file compression..
            /// </summary>
            public static string ToAchieveTheBestResultsYouShould {
                get {
                    return AppResources.GetString("BestPracticeReports.ToAchieveTheBestResultsYouShould");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to To be able to gather required performance data, you need to enable additional logging..
            /// </summary>
            public static string ToBeAbleToGatherRequiredPerformance {
                get {
                    return AppResources.GetString("BestPracticeReports.ToBeAbleToGatherRequiredPerformance");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to To enable task sync between Exchange server and SharePoint server you must enable various services on both servers..
            /// </summary>
            public static string ToEnableTaskSyncBetweenExchangeServer {
                get {
                    return AppResources.GetString("BestPracticeReports.ToEnableTaskSyncBetweenExchangeServer");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Web analytics service application instances should be between 1 to 4 with 2 to 3 recommended..
            /// </summary>
            public static string WebAnalyticsServiceApplicationInstancesShouldBe {
                get {
                    return AppResources.GetString("BestPracticeReports.WebAnalyticsServiceApplicationInstancesShouldBe");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to We recommend that you proactively manage the size of the database to support the required workload and to avoid performance problems..
            /// </summary>
            public static string WeRecommendThatYouProactivelyManageThe {
                get {
                    return AppResources.GetString("BestPracticeReports.WeRecommendThatYouProactivelyManageThe");
                }
            }
            
            public static class DCCollocationCompliance {
                
                /// <summary>
                ///   Looks up a localized string similar to Displays the services on servers that are running in recommended associations..
                /// </summary>
                public static string Description {
                    get {
                        return AppResources.GetString("BestPracticeReports.DCCollocationCompliance.Description");
                    }
                }
            }
            
            public static class Documentation {
                
                /// <summary>
                ///   Looks up a localized string similar to The following table lists all the best practices which are validated with the best practice reports. The best practices are sorted by severity level with the most severe ones coming first..
                /// </summary>
                public static string TheFollowingTableListsAllTheBest {
                    get {
                        return AppResources.GetString("BestPracticeReports.Documentation.TheFollowingTableListsAllTheBest");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to There is no data to show for this best practice..
                /// </summary>
                public static string ThereIsNoDataToShowFor {
                    get {
                        return AppResources.GetString("BestPracticeReports.Documentation.ThereIsNoDataToShowFor");
                    }
                }
            }
            
            public static class MaxAppPoolsPerWebServer {
                
                /// <summary>
                ///   Looks up a localized string similar to Pool count per web server should not exceed {0}..
                /// </summary>
                public static string Description(object arg0) {
                    return AppResources.GetString("BestPracticeReports.MaxAppPoolsPerWebServer.Description").FormatWith(arg0);
                }
            }
            
            public static class SearchContentSources {
                
                /// <summary>
                ///   Looks up a localized string similar to Search content sources must be limited.
                /// </summary>
                public static string Description {
                    get {
                        return AppResources.GetString("BestPracticeReports.SearchContentSources.Description");
                    }
                }
            }
            
            public static class SolutionAssemblyDeploymentValid {
                
                /// <summary>
                ///   Looks up a localized string similar to An assembly deployed with a farm solution must have the correct Public Key Token set in the web.config file. Note that it will work but not conform to best practices if the assembly is present in GAC but not registered in the web.config file..
                /// </summary>
                public static string Description {
                    get {
                        return AppResources.GetString("BestPracticeReports.SolutionAssemblyDeploymentValid.Description");
                    }
                }
            }
        }
        
        public static class Commands {
            
            /// <summary>
            ///   Looks up a localized string similar to Are you sure you want to delete .
            /// </summary>
            public static string AreYouSureYouWantToDelete {
                get {
                    return AppResources.GetString("Commands.AreYouSureYouWantToDelete");
                }
            }
            
            public static class ChangeDBOwner {
                
                /// <summary>
                ///   Looks up a localized string similar to Error occurred while setting new owner &apos;{0}&apos; for database &apos;{1}&apos; on server &apos;{2}&apos; .
                /// </summary>
                public static string ErrorOccurredWhileSettingNewOwner(object arg0, object arg1, object arg2) {
                    return AppResources.GetString("Commands.ChangeDBOwner.ErrorOccurredWhileSettingNewOwner").FormatWith(arg0, arg1, arg2);
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Set new database owner.
                /// </summary>
                public static string OperationDescription {
                    get {
                        return AppResources.GetString("Commands.ChangeDBOwner.OperationDescription");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Set new owner &apos;{0}&apos; for database &apos;{1}&apos; on server &apos;{2}&apos;.
                /// </summary>
                public static string SetNewOwner(object arg0, object arg1, object arg2) {
                    return AppResources.GetString("Commands.ChangeDBOwner.SetNewOwner").FormatWith(arg0, arg1, arg2);
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Setting new owner &apos;{0}&apos; for database &apos;{1}&apos; on server &apos;{2}&apos; .
                /// </summary>
                public static string SettingNewOwner(object arg0, object arg1, object arg2) {
                    return AppResources.GetString("Commands.ChangeDBOwner.SettingNewOwner").FormatWith(arg0, arg1, arg2);
                }
            }
            
            public static class ChangeDBState {
                
                /// <summary>
                ///   Looks up a localized string similar to Changed state for database &apos;{0}&apos; to &apos;{1}&apos; on server &apos;{2}&apos; .
                /// </summary>
                public static string ChangedStateForDatabase(object arg0, object arg1, object arg2) {
                    return AppResources.GetString("Commands.ChangeDBState.ChangedStateForDatabase").FormatWith(arg0, arg1, arg2);
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Changing database state of &apos;{0}&apos; to &apos;{1}&apos; .
                /// </summary>
                public static string ChangingDatabaseState(object arg0, object arg1) {
                    return AppResources.GetString("Commands.ChangeDBState.ChangingDatabaseState").FormatWith(arg0, arg1);
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Could not change state of &apos;{0}&apos; to &apos;{1}&apos; .
                /// </summary>
                public static string CouldNotChangeState(object arg0, object arg1) {
                    return AppResources.GetString("Commands.ChangeDBState.CouldNotChangeState").FormatWith(arg0, arg1);
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Error occurred while changing database &apos;{0}&apos; to state &apos;{1}&apos; .
                /// </summary>
                public static string ErrorOccurredWhileChangingState(object arg0, object arg1) {
                    return AppResources.GetString("Commands.ChangeDBState.ErrorOccurredWhileChangingState").FormatWith(arg0, arg1);
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Set database state.
                /// </summary>
                public static string OperationDescription {
                    get {
                        return AppResources.GetString("Commands.ChangeDBState.OperationDescription");
                    }
                }
            }
            
            public static class CopyPermissions {
                
                /// <summary>
                ///   Looks up a localized string similar to Copy Permissions.
                /// </summary>
                public static string Caption {
                    get {
                        return AppResources.GetString("Commands.CopyPermissions.Caption");
                    }
                }
            }
            
            public static class DeleteGroup {
                
                /// <summary>
                ///   Looks up a localized string similar to Delete Group.
                /// </summary>
                public static string Caption {
                    get {
                        return AppResources.GetString("Commands.DeleteGroup.Caption");
                    }
                }
            }
            
            public static class DetachDB {
                
                /// <summary>
                ///   Looks up a localized string similar to Are you sure you want to detach the selected database?.
                /// </summary>
                public static string AreYouSureYouWantToDetach {
                    get {
                        return AppResources.GetString("Commands.DetachDB.AreYouSureYouWantToDetach");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Detached database &apos;{0}&apos; on server &apos;{1}&apos; .
                /// </summary>
                public static string DetachedDatabase(object arg0, object arg1) {
                    return AppResources.GetString("Commands.DetachDB.DetachedDatabase").FormatWith(arg0, arg1);
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Detaching database &apos;{0}&apos; on server &apos;{1}&apos; .
                /// </summary>
                public static string DetachingDatabase(object arg0, object arg1) {
                    return AppResources.GetString("Commands.DetachDB.DetachingDatabase").FormatWith(arg0, arg1);
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Error occurred while detaching database &apos;{0}&apos; on server &apos;{1}&apos;.
                /// </summary>
                public static string ErrorOccurredWhileDetachingDatabase(object arg0, object arg1) {
                    return AppResources.GetString("Commands.DetachDB.ErrorOccurredWhileDetachingDatabase").FormatWith(arg0, arg1);
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Detach database.
                /// </summary>
                public static string OperationDescription {
                    get {
                        return AppResources.GetString("Commands.DetachDB.OperationDescription");
                    }
                }
            }
            
            public static class DropDB {
                
                /// <summary>
                ///   Looks up a localized string similar to Are you sure you want to drop the selected database?.
                /// </summary>
                public static string AreYouSureYouWantToDrop {
                    get {
                        return AppResources.GetString("Commands.DropDB.AreYouSureYouWantToDrop");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Drop following.
                /// </summary>
                public static string DropFollowing {
                    get {
                        return AppResources.GetString("Commands.DropDB.DropFollowing");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Dropped database &apos;{0}&apos; on server &apos;{1}&apos; .
                /// </summary>
                public static string DroppedDatabase(object arg0, object arg1) {
                    return AppResources.GetString("Commands.DropDB.DroppedDatabase").FormatWith(arg0, arg1);
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Dropping database &apos;{0}&apos; on server &apos;{1}&apos; .
                /// </summary>
                public static string DroppingDatabase(object arg0, object arg1) {
                    return AppResources.GetString("Commands.DropDB.DroppingDatabase").FormatWith(arg0, arg1);
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Error occurred while dropping database &apos;{0}&apos; on server &apos;{1}&apos;.
                /// </summary>
                public static string ErrorOccurredWhileDroppingDatabase(object arg0, object arg1) {
                    return AppResources.GetString("Commands.DropDB.ErrorOccurredWhileDroppingDatabase").FormatWith(arg0, arg1);
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Drop database.
                /// </summary>
                public static string OperationDescription {
                    get {
                        return AppResources.GetString("Commands.DropDB.OperationDescription");
                    }
                }
            }
            
            public static class EditPermissions {
                
                /// <summary>
                ///   Looks up a localized string similar to Edit Permissions.
                /// </summary>
                public static string Caption {
                    get {
                        return AppResources.GetString("Commands.EditPermissions.Caption");
                    }
                }
            }
            
            public static class ExportSnapshots {
                
                /// <summary>
                ///   Looks up a localized string similar to Exported Report Snapshots to path: .
                /// </summary>
                public static string ExportedMessage {
                    get {
                        return AppResources.GetString("Commands.ExportSnapshots.ExportedMessage");
                    }
                }
            }
            
            public static class GrantPermissions {
                
                /// <summary>
                ///   Looks up a localized string similar to Grant Permissions.
                /// </summary>
                public static string Caption {
                    get {
                        return AppResources.GetString("Commands.GrantPermissions.Caption");
                    }
                }
            }
            
            public static class ImportSnapshots {
                
                /// <summary>
                ///   Looks up a localized string similar to Imported Report Snapshots from path: .
                /// </summary>
                public static string ImportedMessage {
                    get {
                        return AppResources.GetString("Commands.ImportSnapshots.ImportedMessage");
                    }
                }
            }
            
            public static class KillDBConnections {
                
                /// <summary>
                ///   Looks up a localized string similar to Error occurred while killing  database &apos;{0}&apos; connections on server &apos;{1}&apos; .
                /// </summary>
                public static string ErrorOccurredWhileKillingDatabaseConnections(object arg0, object arg1) {
                    return AppResources.GetString("Commands.KillDBConnections.ErrorOccurredWhileKillingDatabaseConnections").FormatWith(arg0, arg1);
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Killed database &apos;{0}&apos; connections on server &apos;{1}&apos; .
                /// </summary>
                public static string KilledDatabaseConnectionsForDatabase(object arg0, object arg1) {
                    return AppResources.GetString("Commands.KillDBConnections.KilledDatabaseConnectionsForDatabase").FormatWith(arg0, arg1);
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Killing database connections.
                /// </summary>
                public static string KillingDatabaseConnections {
                    get {
                        return AppResources.GetString("Commands.KillDBConnections.KillingDatabaseConnections");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Killing database &apos;{0}&apos; connections on server &apos;{1}&apos; .
                /// </summary>
                public static string KillingDatabaseConnectionsForDatabase(object arg0, object arg1) {
                    return AppResources.GetString("Commands.KillDBConnections.KillingDatabaseConnectionsForDatabase").FormatWith(arg0, arg1);
                }
            }
            
            public static class MoveToGroup {
                
                /// <summary>
                ///   Looks up a localized string similar to Move to Group.
                /// </summary>
                public static string Caption {
                    get {
                        return AppResources.GetString("Commands.MoveToGroup.Caption");
                    }
                }
            }
            
            public static class PrincipalProperties {
                
                /// <summary>
                ///   Looks up a localized string similar to  Properties.
                /// </summary>
                public static string Caption {
                    get {
                        return AppResources.GetString("Commands.PrincipalProperties.Caption");
                    }
                }
            }
            
            public static class RemovePermissions {
                
                /// <summary>
                ///   Looks up a localized string similar to Remove Permissions.
                /// </summary>
                public static string Caption {
                    get {
                        return AppResources.GetString("Commands.RemovePermissions.Caption");
                    }
                }
            }
            
            public static class RemoveUser {
                
                /// <summary>
                ///   Looks up a localized string similar to Remove User.
                /// </summary>
                public static string Caption {
                    get {
                        return AppResources.GetString("Commands.RemoveUser.Caption");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to The selected user will be removed from the Site Collection.
                ///Are you sure you want to delete the selected user?.
                /// </summary>
                public static string ConfirmationMessage {
                    get {
                        return AppResources.GetString("Commands.RemoveUser.ConfirmationMessage");
                    }
                }
            }
            
            public static class RemoveUserFromGroup {
                
                /// <summary>
                ///   Looks up a localized string similar to Remove User From Group.
                /// </summary>
                public static string Caption {
                    get {
                        return AppResources.GetString("Commands.RemoveUserFromGroup.Caption");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to The selected user will be removed from the Site Collection.
                ///Are you sure you want to remove the selected user from the group?.
                /// </summary>
                public static string ConfirmationMesage {
                    get {
                        return AppResources.GetString("Commands.RemoveUserFromGroup.ConfirmationMesage");
                    }
                }
            }
            
            public static class SaveWSPFileToDisk {
                
                /// <summary>
                ///   Looks up a localized string similar to All selected solutions no longer exist. Unable to save files to disk.
                /// </summary>
                public static string AllSelectedSolutionsNoLongerExist {
                    get {
                        return AppResources.GetString("Commands.SaveWSPFileToDisk.AllSelectedSolutionsNoLongerExist");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Other Solution.
                /// </summary>
                public static string Caption {
                    get {
                        return AppResources.GetString("Commands.SaveWSPFileToDisk.Caption");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Extracting Wsp File(s).
                /// </summary>
                public static string ExtractingWspFiles {
                    get {
                        return AppResources.GetString("Commands.SaveWSPFileToDisk.ExtractingWspFiles");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to The selected solution no longer exists..
                /// </summary>
                public static string SelectedSolutionNoLongerExists {
                    get {
                        return AppResources.GetString("Commands.SaveWSPFileToDisk.SelectedSolutionNoLongerExists");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to SharePoint farm not detected. Unable to save (wsp) files to Disk. Farm Version &apos;{0}&apos; Expected farm version &apos;14.0&apos;.
                /// </summary>
                public static string SharepointFarmNotDetectedUnableToSave(object arg0) {
                    return AppResources.GetString("Commands.SaveWSPFileToDisk.SharepointFarmNotDetectedUnableToSave").FormatWith(arg0);
                }
                
                public static string TheFollowingSolutionsNoLongerExist(object arg0) {
                    return AppResources.GetString("Commands.SaveWSPFileToDisk.TheFollowingSolutionsNoLongerExist").FormatWith(arg0);
                }
            }
            
            public static class SolutionAssemblyValidation {
                
                /// <summary>
                ///   Looks up a localized string similar to Assembly Validation.
                /// </summary>
                public static string Caption {
                    get {
                        return AppResources.GetString("Commands.SolutionAssemblyValidation.Caption");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to SharePoint farm not detected. Unable to validate assemblies. Farm Version &apos;{0}&apos; Expected farm version &apos;14.0&apos;.
                /// </summary>
                public static string SharepointFarmNotDetectedUnableToValidate(object arg0) {
                    return AppResources.GetString("Commands.SolutionAssemblyValidation.SharepointFarmNotDetectedUnableToValidate").FormatWith(arg0);
                }
            }
            
            public static class TransferPermissions {
                
                /// <summary>
                ///   Looks up a localized string similar to Transfer Permissions.
                /// </summary>
                public static string Caption {
                    get {
                        return AppResources.GetString("Commands.TransferPermissions.Caption");
                    }
                }
            }
        }
        
        public static class Common {
            
            /// <summary>
            ///   Looks up a localized string similar to An unexpected error has occurred while performing the requested operation..
            /// </summary>
            public static string UnexpectedError {
                get {
                    return AppResources.GetString("Common.UnexpectedError");
                }
            }
        }
        
        public static partial class Compare {
            
            /// <summary>
            ///   Looks up a localized string similar to Specify one or more account mappings to use in the comparison..
            /// </summary>
            public static string AccountMappingsDescription {
                get {
                    return AppResources.GetString("Compare.AccountMappingsDescription");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Select the changes you want to identify in the comparison..
            /// </summary>
            public static string CompareOptionsDescription {
                get {
                    return AppResources.GetString("Compare.CompareOptionsDescription");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Select the type of comparison you want to perform..
            /// </summary>
            public static string CompareTypeDescription {
                get {
                    return AppResources.GetString("Compare.CompareTypeDescription");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Review the selections you made and click Finish to perform the comparison..
            /// </summary>
            public static string CompletedPageDescription {
                get {
                    return AppResources.GetString("Compare.CompletedPageDescription");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Select the details of the type of comparison you want to perform..
            /// </summary>
            public static string FarmCompareSubTypeDescription {
                get {
                    return AppResources.GetString("Compare.FarmCompareSubTypeDescription");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Specify the source and target farms to use in the comparison..
            /// </summary>
            public static string FarmSelectionDescription {
                get {
                    return AppResources.GetString("Compare.FarmSelectionDescription");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Specify one or more host name mappings to use in the comparison..
            /// </summary>
            public static string HostnameMappingsDescription {
                get {
                    return AppResources.GetString("Compare.HostnameMappingsDescription");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to IE9 is required to perform the comparison display. Your options are: Use IE9, or choose a different type of report..
            /// </summary>
            public static string IE9Required {
                get {
                    return AppResources.GetString("Compare.IE9Required");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Select the details of the type of comparison you want to perform..
            /// </summary>
            public static string PermissionCompareSubTypeDescription {
                get {
                    return AppResources.GetString("Compare.PermissionCompareSubTypeDescription");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Select the site collections you want to use in the comparison..
            /// </summary>
            public static string SelectSiteCollections {
                get {
                    return AppResources.GetString("Compare.SelectSiteCollections");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Select the web applications you want to use in the comparison..
            /// </summary>
            public static string SelectWebAplications {
                get {
                    return AppResources.GetString("Compare.SelectWebAplications");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Select the web.config files you want to use in the comparison..
            /// </summary>
            public static string SelectWebConfigs {
                get {
                    return AppResources.GetString("Compare.SelectWebConfigs");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Select the details of the type of comparison you want to perform..
            /// </summary>
            public static string ServerCompareSubTypeDescription {
                get {
                    return AppResources.GetString("Compare.ServerCompareSubTypeDescription");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Specify one or more server mappings to use in the comparison..
            /// </summary>
            public static string ServerMappingsDescription {
                get {
                    return AppResources.GetString("Compare.ServerMappingsDescription");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Specify one or more service application mappings to use in the comparison..
            /// </summary>
            public static string ServiceApplicationMappingsDescription {
                get {
                    return AppResources.GetString("Compare.ServiceApplicationMappingsDescription");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Your selections are summarized below.  To proceed with the comparsion select Finish.  To make changes, select Back to return to the respective page..
            /// </summary>
            public static string WizardCompletedDetails {
                get {
                    return AppResources.GetString("Compare.WizardCompletedDetails");
                }
            }
            
            public static class Select {
                
                /// <summary>
                ///   Looks up a localized string similar to The &apos;{0}&apos; does not contain &apos;{1}&apos; data..
                /// </summary>
                public static string NoServerData(object arg0, object arg1) {
                    return AppResources.GetString("Compare.Select.NoServerData").FormatWith(arg0, arg1);
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Filter principals displayed in the source farm using an optional principal name filter and a SharePoint permission assignment filter..
                /// </summary>
                public static string SelectPrincipalsSourceFilter {
                    get {
                        return AppResources.GetString("Compare.Select.SelectPrincipalsSourceFilter");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Filter principals using an optional principal name filter in source and a SharePoint permission assignment filter in the target..
                /// </summary>
                public static string SelectPrincipalsSourceTargetFilter {
                    get {
                        return AppResources.GetString("Compare.Select.SelectPrincipalsSourceTargetFilter");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Select the servers you want to use in the comparison..
                /// </summary>
                public static string Servers {
                    get {
                        return AppResources.GetString("Compare.Select.Servers");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Select the IIS servers you want to use in the comparison..
                /// </summary>
                public static string ServersIIS {
                    get {
                        return AppResources.GetString("Compare.Select.ServersIIS");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Select the SQL servers you want to use in the comparison..
                /// </summary>
                public static string SQLServers {
                    get {
                        return AppResources.GetString("Compare.Select.SQLServers");
                    }
                }
                
                public static class SiteCollections {
                    
                    /// <summary>
                    ///   Looks up a localized string similar to Select the site collections you want to use in the comparison..
                    /// </summary>
                    public static string Description {
                        get {
                            return AppResources.GetString("Compare.Select.SiteCollections.Description");
                        }
                    }
                }
                
                public static class WebApplications {
                    
                    /// <summary>
                    ///   Looks up a localized string similar to Select the web applications you want to use in the comparison..
                    /// </summary>
                    public static string Description {
                        get {
                            return AppResources.GetString("Compare.Select.WebApplications.Description");
                        }
                    }
                }
            }
            
            public static class Setup {
                
                /// <summary>
                ///   Looks up a localized string similar to Compare the permission assignments between different groups or permission levels..
                /// </summary>
                public static string DifferentGroupsCompareDescription {
                    get {
                        return AppResources.GetString("Compare.Setup.DifferentGroupsCompareDescription");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Compare the logical components of a SharePoint farm. This performs all baseline and standard checks as well as comparisons of Lists/Document Libraries/Templates. Logging should be enabled on the farm prior to performing the comparison to display permission assignment changes..
                /// </summary>
                public static string FarmAdvancedCompareDescription {
                    get {
                        return AppResources.GetString("Compare.Setup.FarmAdvancedCompareDescription");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Compare specific baseline components on farms..
                /// </summary>
                public static string FarmBaselineCompareDescription {
                    get {
                        return AppResources.GetString("Compare.Setup.FarmBaselineCompareDescription");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Identifies differences and changes between configurations on two SharePoint farms..
                /// </summary>
                public static string FarmComparisonDescription {
                    get {
                        return AppResources.GetString("Compare.Setup.FarmComparisonDescription");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Compare the logical components of a SharePoint farm. This performs all baseline checks as well as comparisons of permission assignments (excluding Lists/Document Libraries) and templates..
                /// </summary>
                public static string FarmStandardCompareDescription {
                    get {
                        return AppResources.GetString("Compare.Setup.FarmStandardCompareDescription");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Compare the members of specific groups..
                /// </summary>
                public static string GroupMembersCompareDescription {
                    get {
                        return AppResources.GetString("Compare.Setup.GroupMembersCompareDescription");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Identifies differences and changes for specific permission assignments between two SharePoint farms..
                /// </summary>
                public static string PermissionComparisonDescription {
                    get {
                        return AppResources.GetString("Compare.Setup.PermissionComparisonDescription");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Compare web application permission overrides and site collection permission assignments without unique permissions..
                /// </summary>
                public static string PermissionDifferencesComparisonDescription {
                    get {
                        return AppResources.GetString("Compare.Setup.PermissionDifferencesComparisonDescription");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Identifies differences and changes between configurations on two physical servers in the same or different farms..
                /// </summary>
                public static string ServerComparisonDescription {
                    get {
                        return AppResources.GetString("Compare.Setup.ServerComparisonDescription");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Compare the IIS configuration between different servers..
                /// </summary>
                public static string ServerIISComparisonDescription {
                    get {
                        return AppResources.GetString("Compare.Setup.ServerIISComparisonDescription");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Compare the configuration between different servers..
                /// </summary>
                public static string ServerServerComparisonDescription {
                    get {
                        return AppResources.GetString("Compare.Setup.ServerServerComparisonDescription");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Compare the SQL configuration between different servers..
                /// </summary>
                public static string ServerSPDocKitSQLComparisonDescription {
                    get {
                        return AppResources.GetString("Compare.Setup.ServerSPDocKitSQLComparisonDescription");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Identifies specific differences and changes between of principals assigned a permission on two SharePoint objects..
                /// </summary>
                public static string SingleObjectPermissionComparisonDescription {
                    get {
                        return AppResources.GetString("Compare.Setup.SingleObjectPermissionComparisonDescription");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Identifies differences and changes between site configurations in different or the same farms..
                /// </summary>
                public static string SiteCollectionComparisonDescription {
                    get {
                        return AppResources.GetString("Compare.Setup.SiteCollectionComparisonDescription");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Compare SQL Agent jobs, server logins and backups..
                /// </summary>
                public static string SQLServersCompareDescription {
                    get {
                        return AppResources.GetString("Compare.Setup.SQLServersCompareDescription");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Compare the properties and permission assignments of SharePoint objects between farms..
                /// </summary>
                public static string SQLStandardCompareDescription {
                    get {
                        return AppResources.GetString("Compare.Setup.SQLStandardCompareDescription");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Identifies differences and changes between web application configurations on two SharePoint farms..
                /// </summary>
                public static string WebApplicationComparisonDescription {
                    get {
                        return AppResources.GetString("Compare.Setup.WebApplicationComparisonDescription");
                    }
                }
                
                /// <summary>
                ///   Looks up a localized string similar to Identifies differences between web.config file settings between two SharePoint web applications, based on the selections you make for various factors that impact the validity of a compare between the selected configuration files..
                /// </summary>
                public static string WebConfigComparisonDescription {
                    get {
                        return AppResources.GetString("Compare.Setup.WebConfigComparisonDescription");
                    }
                }
                
                public static class DatabaseObjectCompare {
                    
                    /// <summary>
                    ///   Looks up a localized string similar to Database Object Compare.
                    /// </summary>
                    public static string Caption {
                        get {
                            return AppResources.GetString("Compare.Setup.DatabaseObjectCompare.Caption");
                        }
                    }
                    
                    /// <summary>
                    ///   Looks up a localized string similar to Compare the database objects and their permission assignments for the following SQL server roles: dbcreator, diskadmin, processadmin, serveradmin, setupadmin, sysadmin, public..
                    /// </summary>
                    public static string Description {
                        get {
                            return AppResources.GetString("Compare.Setup.DatabaseObjectCompare.Description");
                        }
                    }
                }
                
                public static class DatabaseObjectDifferences {
                    
                    /// <summary>
                    ///   Looks up a localized string similar to Database Object Differences.
                    /// </summary>
                    public static string Caption {
                        get {
                            return AppResources.GetString("Compare.Setup.DatabaseObjectDifferences.Caption");
                        }
                    }
                    
                    /// <summary>
                    ///   Looks up a localized string similar to Identifies differences between database (object) permission assignments of different SQL Roles/Logins between two selected servers..
                    /// </summary>
                    public static string Description {
                        get {
                            return AppResources.GetString("Compare.Setup.DatabaseObjectDifferences.Description");
                        }
                    }
                }
                
                public static class RoleCompare {
                    
                    /// <summary>
                    ///   Looks up a localized string similar to SQL Role Compare.
                    /// </summary>
                    public static string Caption {
                        get {
                            return AppResources.GetString("Compare.Setup.RoleCompare.Caption");
                        }
                    }
                    
                    /// <summary>
                    ///   Looks up a localized string similar to Compare the owner and securable permission assignments of the following SQL roles: dbcreator, diskadmin, processadmin, serveradmin, setupadmin, sysadmin, public..
                    /// </summary>
                    public static string Description {
                        get {
                            return AppResources.GetString("Compare.Setup.RoleCompare.Description");
                        }
                    }
                }
                
                public static class RoleSecurableDifferences {
                    
                    /// <summary>
                    ///   Looks up a localized string similar to SQL Role Securable Differences.
                    /// </summary>
                    public static string Caption {
                        get {
                            return AppResources.GetString("Compare.Setup.RoleSecurableDifferences.Caption");
                        }
                    }
                    
                    /// <summary>
                    ///   Looks up a localized string similar to Compare the securable permission assignments of the following SQL roles: dbcreator, diskadmin, processadmin, serveradmin, setupadmin, sysadmin, public, between two SQL servers..
                    /// </summary>
                    public static string Description {
                        get {
                            return AppResources.GetString("Compare.Setup.RoleSecurableDifferences.Description");
                        }
                    }
                }
                
                public static class RoleUserCompare {
                    
                    /// <summary>
                    ///   Looks up a localized string similar to SQL Role Members Compare.
                    /// </summary>
                    public static string Caption {
                        get {
                            return AppResources.GetString("Compare.Setup.RoleUserCompare.Caption");
                        }
                    }
                    
                    /// <summary>
                    ///   Looks up a localized string similar to Compare the SQL logins that are members of the following SQL roles: dbcreator, diskadmin, processadmin, serveradmin, setupadmin, sysadmin, public..
                    /// </summary>
                    public static string Description {
                        get {
                            return AppResources.GetString("Compare.Setup.RoleUserCompare.Description");
                        }
                    }
                }
                
                public static class RoleUserDifferences {
                    
                    /// <summary>
                    ///   Looks up a localized string similar to SQL Role Member Differences.
                    /// </summary>
                    public static string Caption {
                        get {
                            return AppResources.GetString("Compare.Setup.RoleUserDifferences.Caption");
                        }
                    }
                    
                    /// <summary>
                    ///   Looks up a localized string similar to Compare the SQL logins that are members of the following SQL roles: dbcreator, diskadmin, processadmin, serveradmin, setupadmin, sysadmin, public between two SQL servers..
                    /// </summary>
                    public static string Description {
                        get {
                            return AppResources.GetString("Compare.Setup.RoleUserDifferences.Description");
                        }
                    }
                }
                
                public static class SQLDatabases {
                    
                    /// <summary>
                    ///   Looks up a localized string similar to Compare database backups between different servers..
                    /// </summary>
                    public static string Description {
                        get {
                            return AppResources.GetString("Compare.Setup.SQLDatabases.Description");
                        }
                    }
                }
                
                public static class SQLSecurity {
                    
                    /// <summary>
                    ///   Looks up a localized string similar to Compare SQL Logins, Agent Jobs and database objects between two SQL servers..
                    /// </summary>
                    public static string Description {
                        get {
                            return AppResources.GetString("Compare.Setup.SQLSecurity.Description");
                        }
                    }
                }
            }
            
            public static partial class Xml {
                
                /// <summary>
                ///   Looks up a localized string similar to (IE{0} will be used)..
                /// </summary>
                public static string Ie9Required(object arg0) {
                    return AppResources.GetString("Compare.Xml.Ie9Required").FormatWith(arg0);
                }
            }
        }
    }
}
