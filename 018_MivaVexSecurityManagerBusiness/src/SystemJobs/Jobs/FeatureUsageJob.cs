/*
 * Sends product usage and environment data to the analytics monitor as a scheduled job. Execute
 * loads base info for all tenants, derives database ids and tenant guids from it, and asks the
 * Voyager client factory which tenants have Voyager enabled. It then calls a fixed sequence of
 * monitor reports, giving each the ids or guids it needs plus the service that supplies its data,
 * and ends with ForceUpdateProperties. The settings report is built here: per-tenant governance
 * data is aggregated into a single monitor call. Runtime environment values are gathered
 * separately, and each of these two blocks logs its own failures instead of stopping the job.
 */
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;
using MivaVex.SecurityManager.Business.Services.Contracts;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.Point.Provisioning.Application.Configuration;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.FeatureUsage;
using MivaVex.SecurityManager.Business.FeatureUsage.Helpers;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Business.Tasks;

namespace MivaVex.SecurityManager.Business.SystemJobs.Jobs
{
    public class FeatureUsageJob : IJob
    {
        private readonly ISettingsService _settingsService;
        private readonly IAnalyticsMonitor _analyticsMonitor;
        private readonly ITaskService _taskService;
        private readonly IGovernanceService _governanceService;
        private readonly IAlertService _alertService;
        private readonly IScheduledReportsService _scheduledReportsService;
        private readonly ITenantService _tenantService;
        private readonly IVoyagerServiceClientFactory _voyagerServiceClientFactory;
        private readonly IPolicyEnforcementService _policyEnforcementService;
        private readonly IProvisioningModule _provisioningModule;
        private readonly IGlobalOptionsService _globalOptionsService;

        public FeatureUsageJob(
            ISettingsService settingsService,
            ITaskService taskService,
            IGovernanceService governanceService,
            IAnalyticsMonitor analyticsMonitor,
            IAlertService alertService,
            IScheduledReportsService scheduledReportsService,
            ITenantService tenantService,
            IVoyagerServiceClientFactory voyagerServiceClientFactory,
            IPolicyEnforcementService policyEnforcementService,
            IProvisioningModule provisioningModule,
            IGlobalOptionsService globalOptionsService)
        {
            _settingsService = settingsService;
            _analyticsMonitor = analyticsMonitor;
            _taskService = taskService;
            _governanceService = governanceService;
            _alertService = alertService;
            _scheduledReportsService = scheduledReportsService;
            _tenantService = tenantService;
            _voyagerServiceClientFactory = voyagerServiceClientFactory;
            _policyEnforcementService = policyEnforcementService;
            _provisioningModule = provisioningModule;
            _globalOptionsService = globalOptionsService;
        }

        public void Execute()
        {
            // GetAllBaseInfo is waited on synchronously, so if it throws, none of the reports
            // below run.
            var allTenants = _tenantService.GetAllBaseInfo().GetAwaiter().GetResult();
            // These Select projections are lazy, so every report that enumerates them runs the
            // projection over allTenants again.
            var allTenantIds = allTenants.Select(x => x.DatabaseId);

            var allTenantGuids = allTenants.Select(x => x.TenantId);


            var voyagerEnabledTenantGuids = this._voyagerServiceClientFactory.GetVoyagerEnabledTenantGuids();

            _analyticsMonitor.ReportTenantInfo();
            _analyticsMonitor.ReportPointRolesState();
            // Blocks on the async settings report, which catches and logs its own exceptions, so a
            // failure there does not stop the reports that follow.
            reportSettingsToUserCustomProperties().GetAwaiter().GetResult();
            _analyticsMonitor.ReportAlertCustomProperties(allTenantIds, _alertService);
            _analyticsMonitor.ReportPolicyEnforcementCustomProperties(allTenantIds, _policyEnforcementService);
            _analyticsMonitor.ReportScheduledReportCustomProperties(allTenantIds, _scheduledReportsService);
            _analyticsMonitor.ReportOnAnalyticsAndAdoptionModule(voyagerEnabledTenantGuids);
            _analyticsMonitor.ReportProvisioning(allTenantIds, _provisioningModule);
            _analyticsMonitor.ReportTeamsApp(allTenantGuids, _tenantService);
            _analyticsMonitor.ForceUpdateProperties();
        }
        
        private async Task reportSettingsToUserCustomProperties()
        {
            // The two try blocks are separate, so a failure while gathering tenant settings still
            // lets the environment data be reported, and the reverse.
            try
            {
                var tenantSettings = await _settingsService.GetSettingsForAllTenants();
                var permissionsReviewTenantSettings = await _settingsService.GetPermissionsReviewSettingsForAllTenants();

                var inactiveContentSummaryCalc = new InactiveContentSummaryCalculator();

                var totalPermissionsReviewCount = 0;

                // Tenants are handled one after another; only the two lookups for a single tenant
                // overlap.
                foreach (var tenantId in tenantSettings.Keys)
                {
                    // Fetch inactive content infos and permissions reviews in parallel
                    var inactiveContentTask = _taskService.GetInactiveContentGovernanceInfos(tenantId);
                    // Both tasks start before the await, so they run concurrently. WhenAll
                    // rethrows a failure of either one, which ends the loop and skips this whole
                    // first report.
                    var permissionsReviewsTask = _governanceService.GetAllPermissionReviews(tenantId);

                    await Task.WhenAll(inactiveContentTask, permissionsReviewsTask);

                    // Keeps only the first entry for each pair of DatabaseId and RequestDate, so
                    // repeated rows count once; for example, three entries where two share both
                    // values add two sites.
                    inactiveContentSummaryCalc.AddSites(inactiveContentTask.Result.GroupBy(
                            ict => new { ict.DatabaseId, ict.RequestDate })
                        .Select(g => g.First()));

                    // Only reviews still NotViewed or Viewed count, and the total is summed across
                    // all tenants.
                    totalPermissionsReviewCount += permissionsReviewsTask.Result.Count(pr =>
                        pr.Status == TaskStatusEnum.NotViewed ||
                        pr.Status == TaskStatusEnum.Viewed);
                }

                _analyticsMonitor.ReportSettingsToUserCustomProperties(
                    tenantSettings, 
                    permissionsReviewTenantSettings,
                    inactiveContentSummaryCalc,
                    totalPermissionsReviewCount);
            }
            catch (System.Exception e)
            {
                LogManager.WriteException(e, "Error while reporting reportSettingsToUserCustomProperties to Countly");
            }
            
            try
            {
                // Dictionary.Add throws on a repeated key, but every key added below is distinct.
                var environmentSettings = new Dictionary<string, string>();
                // The SKU and processor count are added even when null, that is, when the
                // environment variable is unset; only the FE values further down are filtered.
                string sku = SystemJobs.Helpers.AzureResourceDataHelper.GetWebSiteSku();
                environmentSettings.Add("BE SKU", sku);

                string numOfProcessors = SystemJobs.Helpers.AzureResourceDataHelper.GetNumberOfProcessors();
                environmentSettings.Add("BE Number of Processors", numOfProcessors);

                // If this query throws, the remaining entries are never added and nothing from
                // this block is reported.
                string sqlEdition = await SystemJobs.Helpers.AzureResourceDataHelper.GetSQLEdition();
                environmentSettings.Add("SQL - Edition", sqlEdition);

                string hostSku = await _globalOptionsService.GetOption_String(Business.Enums.OptionIDEnum.HostAppSku);
                string hostSkuNumOfProcessors =
                    await _globalOptionsService.GetOption_String(Business.Enums.OptionIDEnum.HostAppNumberOfProcessors);
                // The FE entries are added only when the stored option has a value, so the
                // reported dictionary may lack them.
                if (!string.IsNullOrEmpty(hostSku))
                {
                    environmentSettings.Add("FE SKU", hostSku);
                }
                if (!string.IsNullOrEmpty(hostSkuNumOfProcessors))
                {
                    environmentSettings.Add("FE Number of Processors", hostSkuNumOfProcessors);
                }

                _analyticsMonitor.ReportRuntimeEnvironmentDataToUserCustomProperties(environmentSettings);
            }
            catch (System.Exception e)
            {
                LogManager.WriteException(e, "Error while reporting runtime environment data to Countly");
            }
        }
    }
}
