/*
 * Serves one GET endpoint that gathers analytics and telemetry settings, license data and a
 * profile of the signed-in user into a single response. The action reads the caller from the
 * request principal and looks up the cached tenant record. That record supplies the domain and
 * organization name, and also the database id that scopes the subordinate query. The user photo
 * comes through a tenant Graph loader and the feature-usage flag through the global options
 * service; these two awaits run one after the other inside the initializer. The two classes at the
 * end define the JSON shape returned.
 */
using OfficeDevPnP.Core.Utilities.Async;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Business.Activation;
using MivaVex.SecurityManager.Business;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.FeatureUsage;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;
using System.Threading.Tasks;
using System.Web.Http;
using NSwag.Annotations;

namespace MivaVex.SecurityManager.Application.FeatureUsage
{
    [RoutePrefix("feature-usage")]
    [ApiControllers.Attributes.LicenseStatus]
    [ApiControllers.Attributes.AllowAnyTenantUser]
    public class FeatureUsageController : ApiController
    {
        private readonly ITenantService _tenantService;
        private readonly IPointSecurityContextFactory _pointSecurityContextFactory;
        private readonly IGlobalOptionsService _globalOptionsService;

        public FeatureUsageController(
            ITenantService tenantService,
            IPointSecurityContextFactory pointSecurityContextFactory,
            IGlobalOptionsService globalOptionsService)
        {
            _tenantService = tenantService;
            _pointSecurityContextFactory = pointSecurityContextFactory;
            _globalOptionsService = globalOptionsService;
        }

        /// <summary>
        /// Returns feature usage and license information for the current user.
        /// </summary>
        /// <param name="authenticationContext">Current user's authentication context</param>
        /// <returns>FeatureUsageInfoResponse for the current user</returns>
        [Route("")]
        [HttpGet]
        [SwaggerResponse(typeof(FeatureUsageInfoResponse))]
        public async Task<IHttpActionResult> Get(
            [ApiControllers.Attributes.FromAccessToken, OpenApiIgnore]IPointAuthenticationContext authenticationContext)
        {
            // Awaiting the remover moves the rest of the method off the captured synchronization
            // context, so the later awaits do not resume on the request context.
            await new SynchronizationContextRemover();

            PointClaimsPrincipal pointUser = User as PointClaimsPrincipal;
            // Built from the same principal; used below only for the subordinate lookup.
            IPointSecurityContext pointSecurityContext = _pointSecurityContextFactory.CreateSecurityContext(User);
            System.Guid tenantGuid = pointUser.TenantGuid;
            TenantCachedInfo tenantInfo = _tenantService.GetTenantCachedInfo(tenantGuid);
            // A user id that does not parse as a GUID falls back to Guid.Empty. That value is then
            // reported as UserId and also passed to the photo lookup.
            if (!System.Guid.TryParse(pointUser.Id, out System.Guid userGuid))
            {
                userGuid = System.Guid.Empty;
            }
            // Uses back-end app-only authentication for the user's tenant, so the photo lookup
            // does not run as the caller.
            ITenantGraphLoader tenantGraphLoader =
                    GraphLoaderFactory.GetGraphLoader<ITenantGraphLoader>(
                        PointAuthenticationManager.Instance.CreateBackEndAppOnlyAuthenticationContext(
                            pointUser.TenantGuid));


            // Scoped by the tenant's database id; supplies the permission count and the global
            // access flags used in the user block.
            PointUserSubordinates subordinates = pointSecurityContext.GetSubordinates(tenantInfo.DatabaseId);

            // License data comes from a static call that takes no tenant; only its status and
            // edition are copied into the response.
            Base.DTO.LicenseDataDTO licenseGeneralInfo = LicenseManager.GetLicenseData();

            FeatureUsageInfoResponse result = new FeatureUsageInfoResponse()
            {
                ApiUrl = CountlyConfiguration.ApiUrl,
                EnterpriseAppKey = CountlyConfiguration.EnterpriseAppKey,
                DeviceId = CountlyConfiguration.DeviceId,
                FeatureUsageEnabled = await _globalOptionsService.GetOption_Bool(OptionIDEnum.FeatureUsageEnabled),
                Domain = tenantInfo.DomainName,
                ApplicationVersion = AppProperties.ApplicationVersion.ToString(4),
                InstrumentationKey = ApplicationInsightsConfiguration.InstrumentationKey,
                RoleInstance = ApplicationInsightsConfiguration.RoleInstance,
                BillingContactId = CountlyConfiguration.BillingContactId,
                DeliveryContactId = CountlyConfiguration.DeliveryContactId,
                OrderRef = CountlyConfiguration.OrderRef,
                LicenseStatus = licenseGeneralInfo.LicenseStatus,
                LicenceEdition = licenseGeneralInfo.EditionEnum,
                UserInfo = new FeatureUsageUserInfo()
                {
                    UserId = userGuid,
                    TenantId = tenantGuid,
                    DisplayName = pointUser?.DisplayName,
                    Username = pointUser?.UserName,
                    OrganizationName = tenantInfo.Title,
                    Photo = await tenantGraphLoader.GetUserPhoto(userGuid, null),
                    SubordinatesCount = subordinates.DatabaseIdsWithPermissions.Count,
                    IsPointAdmin = subordinates.HasGlobalWriteAccess && subordinates.HasGlobalReadAccess
                }
            };

            // Sends the assembled object as the body with status 200.
            return Ok(result);
        }
    }

    /// <summary>
    /// Response body of the GET action: analytics and telemetry settings, license status and
    /// edition, and the user block.
    /// </summary>
    public class FeatureUsageInfoResponse
    {
        public string ApiUrl { get; set; }

        public string EnterpriseAppKey { get; set; }

        public string DeviceId { get; set; }

        public bool FeatureUsageEnabled { get; set; }

        public string Domain { get; set; }

        public string ApplicationVersion { get; set; }

        public string InstrumentationKey { get; set; }

        public string RoleInstance { get; set; }

        public string BillingContactId { get; set; }

        public string DeliveryContactId { get; set; }

        public string OrderRef { get; set; }

        public LSE LicenseStatus { get; set; }

        public LEE LicenceEdition { get; set; }

        public FeatureUsageUserInfo UserInfo { get; set; }
    }

    public class FeatureUsageUserInfo
    {
        public string DisplayName { get; set; }

        public string Username { get; set; }

        public string OrganizationName { get; set; }

        public string Photo { get; set; }

        /// <summary>
        /// Nullable in the type, but the action above always fills it, with Guid.Empty when the id
        /// is not a GUID.
        /// </summary>
        public System.Guid? UserId { get; set; }

        public System.Guid TenantId { get; set; }

        public bool IsPointAdmin { get; set; }

        /// <summary>
        /// Count of database ids the user has permissions on, taken from the subordinate lookup.
        /// </summary>
        public int SubordinatesCount { get; set; }
    }
}
