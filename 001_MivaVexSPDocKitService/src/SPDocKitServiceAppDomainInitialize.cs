/*
 * Prepares an application domain to run the service. It registers the assembly resolver, reloads
 * settings, sets the event-log source name, and registers the license, database, proxy,
 * farm-description and document-generation implementations that shared libraries look up later. It
 * also moves the process working directory to the executable's folder and marks the execution
 * context as a running service.
 */
using MivaVex.SPDocKit.Business;
using MivaVex.SPDocKit.Business.AppDomainWrappers;
using MivaVex.SPDocKit.Business.DescriptionFiles;
using MivaVex.SPDocKit.Business.Reports.ReportParameterStores;
using MivaVex.SPDocKit.Business.Settings;
using MivaVex.Common.WindowsEventLog;
using MivaVex.SPCommon.DatabaseDeployment;
using MivaVex.SPCommon.License;

namespace MivaVex.SPDocKit.Service
{
    class SPDocKitServiceAppDomainInitialize : IAppDomainInitialize
    {
        public void Initialize()
        {
            // Registered first so the resolver is in place before the later calls load types from
            // other assemblies.
            MivaVex.SPDocKit.Business.AssemblyResolver.RegisterAssemblyResolver();
            MivaVex.SPDocKit.Business.Settings.AppSettingsManager.Refresh();
            ReportParameterStore.Instance.Invalidate();
            // Event log entries are attributed to the abbreviated application name followed by
            // "Service".
            MivaVex.Common.WindowsEventLog.EventLogManagerBase.EventThrownFrom = AppProperties.ApplicationNameAbbreviated + " " +
                                                         "Service";
            MivaVex.Common.WindowsEventLog.EventLogManagerBase.RegisterApplicationInfoInitializer(new MivaVex.SPDocKit.Business.EventLog.EventLogInfoInitializer());
            MivaVex.SPCommon.ApplicationProperties.RegisterDatabaseConfigChecks(new MivaVex.SPDocKit.Business.Utilities.DatabaseConfigurationCheck());
            MivaVex.SPCommon.ApplicationProperties.RegisterApplicationDetails(AppProperties.ApplicationName, AppProperties.WebBaseURL);
            MivaVex.SPCommon.License.LicenseInfoProvider.RegisterLicenseInfoProvider(new SPDocKit.Business.Activation.SPDocKitLicenseProvider());
            MivaVex.SPDocKit.UserControls.DXContainerFactory.RegisterAsDefault();
            MivaVex.SPCommon.DescriptionFiles.FarmDescriptionFactory.RegisterInstance(new FarmDescriptionFactoryImpl());
            MivaVex.SPCommon.DatabaseConnectionStringProviderContainer.Instance.Register(SPDocKit.Business.Settings.DatabaseSettings.Instance);
            SPDocKitProxyManager.Instance.RegisterActiveProxy();
            
            var assemblyPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // The working directory belongs to the whole process, so relative file paths used
            // afterwards resolve against the service's install folder rather than whatever
            // directory the process started in.
            System.IO.Directory.SetCurrentDirectory(assemblyPath);
            AppProperties.SetServiceExecution(Business.Enums.ApplicationExecutionContextEnum.RunningService);

            MivaVex.SPDocKit.Business.DifferenceDocumentFactory.RegisterDefaultDifferenceDocumentGenerator(new MivaVex.SPDocKit.UserControls.Utilities.DifferenceDocumentGenerator());
            MivaVex.SPDocKit.Business.ScheduleImageFactory.RegisterDefaultImageFactory(new UserControls.Utilities.ScheduleImageFactory());
        }
    }
}
