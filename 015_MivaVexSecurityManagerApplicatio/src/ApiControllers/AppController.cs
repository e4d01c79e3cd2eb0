/*
 * Returns one bundle of start-up data for the client. It holds all tenants, the flat list of
 * registered reports, a client app id per tenant, feature-usage and telemetry settings, license
 * data and several global options. The single action reads from the tenant, report, Voyager and
 * global option services, plus static configuration and the certificate cache. It assembles an
 * InitialDataDto and returns it with 200. The controller keeps nothing between calls beyond its
 * injected services.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using MivaVex.SecurityManager.Application.DTOs;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Business;
using MivaVex.SecurityManager.Business.Activation;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.FeatureUsage;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Reports.ReportFactory;
using MivaVex.SecurityManager.SPO.AzureApplication;

namespace MivaVex.SecurityManager.Application.ApiControllers
{
    public class AppController : ApiController
    {
        private readonly IReportFactory _reportFactory;
        private readonly ITenantService _tenantService;
        private readonly IVoyagerServiceClientFactory _voyagerServiceClientFactory;
        private readonly IGlobalOptionsService _globalOptionsService;

        public AppController(IReportFactory reportFactory, ITenantService tenantService,
            IVoyagerServiceClientFactory voyagerServiceClientFactory, IGlobalOptionsService globalOptionsService)
        {
            _reportFactory = reportFactory;
            _tenantService = tenantService;
            _voyagerServiceClientFactory = voyagerServiceClientFactory;
            _globalOptionsService = globalOptionsService;
        }


        /// <summary>
        /// AllowAnonymous lets callers without an authenticated user reach this action, and
        /// LicenseStatus is applied to this action only, not to the class.
        /// </summary>
        [AllowAnonymous]
        [LicenseStatus]
        [HttpGet]
        [Route("initial-app-data")]
        public async Task<IHttpActionResult> GetInitialAppData()
        {
            await new SynchronizationContextRemover();

            var allTenants = await _tenantService.GetAllBaseInfo();
            var reports = _reportFactory.GetFlatRegisteredReportInfos();
            // Filled in tenant order with one entry per tenant, so the i-th client app id belongs
            // to the i-th tenant in allTenants.
            var clientAppIds = new List<string>();
            foreach (TenantInfo tenant in allTenants)
            {
                string clientAppId = AzureApplicationCertificateCache.Instance.GetAppClientId(tenant.TenantId);
                clientAppIds.Add(clientAppId);
            }

            // Domain comes from the first tenant only; with no tenants, FirstOrDefault gives null
            // and Domain is sent as null.
            string domain = allTenants.FirstOrDefault()?.DomainName;

            // Only FeatureUsageEnabled needs an await here; the other values come from static
            // configuration properties and the domain computed above.
            var featureUsageInitialData = new FeatureUsageInitialDataDto
            {
                ApiUrl = CountlyConfiguration.ApiUrl,
                EnterpriseAppKey = CountlyConfiguration.EnterpriseAppKey,
                DeviceId = CountlyConfiguration.DeviceId,
                FeatureUsageEnabled = await _globalOptionsService.GetOption_Bool(OptionIDEnum.FeatureUsageEnabled),
                Domain = domain,
                ApplicationVersion = AppProperties.ApplicationVersion.ToString(4),
                InstrumentationKey = ApplicationInsightsConfiguration.InstrumentationKey,
                RoleInstance = ApplicationInsightsConfiguration.RoleInstance,
                BillingContactId = CountlyConfiguration.BillingContactId,
                DeliveryContactId = CountlyConfiguration.DeliveryContactId,
                OrderRef = CountlyConfiguration.OrderRef,
            };
            var isApplicationLatestVersion = AppProperties.IsApplicationLatestVersion;
            LicenseDataDTO licenseInfo = LicenseManager.GetLicenseData();
            // Counted once for the whole service, not per tenant, since no tenant id is passed.
            int licensedUsersInTenant = _tenantService.CountLicensedUsers();

            var licenseInitialData = new LicenseInitialDataDto
            {
                GeneralInfo = licenseInfo,
                LicensedUsersInTenant = licensedUsersInTenant
            };

            // The stored integer option is cast straight to CurrencyCodeEnum, so a value with no
            // named member still passes through as a number.
            var defaultCurrencyCode = (CurrencyCodeEnum) await _globalOptionsService.GetOption_Integer(OptionIDEnum.CurrencyCode);
        
        // MaxDataTransferSizeInBytes and UnusedContentDays are awaited inside the initializer in
        // the order written, after the currency option; UnusedContentDays reads the
        // InactiveContentDays option, and AuditDriveState is set to Enabled for every response.
        var initialData = new InitialDataDto
            {
                Tenants = allTenants,
                Reports = reports,
                ClientAppIds = clientAppIds,
                FeatureUsage = featureUsageInitialData,
                IsApplicationLatestVersion = isApplicationLatestVersion,
                License = licenseInitialData,
                MaxDataTransferSizeInBytes = (int)(await _globalOptionsService.GetOption_Integer(OptionIDEnum.MaxDataTransferSizeInBytes)),
                VoyagerEnabledTenants = _voyagerServiceClientFactory.GetVoyagerEnabledTenantGuids(),
                UnusedContentDays = (int)(await _globalOptionsService.GetOption_Integer(OptionIDEnum.InactiveContentDays)),
                AuditDriveState = AuditDriveStateEnum.Enabled,
                DefaultCurrencyCode = defaultCurrencyCode
            };

            return Ok(initialData);
        }
    }
}
