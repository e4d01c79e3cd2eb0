/*
 * Serves HTTP endpoints under alerts/ for reading and saving alert configuration at four levels:
 * global, site, sp-object and user. Each read action builds a security context from the request
 * User and asks the alert service for instances limited by that context. It then passes the same
 * list to the principal service and joins both with an email-configured flag from the tenant's
 * settings into one ResourceAlertsDTO. Each write action hands the changed instances and the
 * security context to the matching alert service method and returns an empty 200. The resolve and
 * disable actions first look up the caller as a user of the tenant and stop with 400 when there is
 * none.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Http;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Base.Interfaces;
using System.Linq;
using MivaVex.SecurityManager.Base.DTO.Settings.Email;
using MivaVex.SecurityManager.Base.SaaSComponents;

namespace MivaVex.SecurityManager.Application.ApiControllers
{
    /// <summary>
    /// The alerts route prefix and the LicenseStatus attribute sit on the class, so every action
    /// below carries both and each URL starts with alerts/.
    /// </summary>
    [RoutePrefix("alerts")]
    [LicenseStatus]
    public class AlertsController : ApiController
    {
        /// <summary>
        /// _alertFactory only serves the registered alert type list, _alertService does every read
        /// and write of alert instances, _alertPrincipalService resolves principals for a list of
        /// instances, the context factory turns the request User into permissions, and
        /// _settingsService supplies email settings.
        /// </summary>
        private readonly IAlertFactory _alertFactory;
        private readonly IAlertService _alertService;
        private readonly IAlertPrincipalService _alertPrincipalService;
        private readonly IPointSecurityContextFactory _pointSecurityContextFactory;
        private readonly ISettingsService _settingsService;

        public AlertsController(IAlertFactory alertFactory, IAlertService alertService,
            IAlertPrincipalService alertPrincipalService, IPointSecurityContextFactory pointSecurityContextFactory,
            ISettingsService settingsService)
        {
            _alertFactory = alertFactory;
            _alertService = alertService;
            _alertPrincipalService = alertPrincipalService;
            _pointSecurityContextFactory = pointSecurityContextFactory;
            _settingsService = settingsService;
        }

        [HttpGet]
        [Route("")]
        public async Task<IHttpActionResult> GetAllRegisteredAlerts()
        {
            // Awaited as the first step of every action in this controller, before the security
            // context is built or any service is called.
            await new SynchronizationContextRemover();

            // A synchronous call that takes no tenant or user, so no security context is built for
            // this action.
            RegisteredAlertsDTO registeredAlerts = _alertFactory.GetAllAlertTypes();

            return Ok(registeredAlerts);
        }

        [HttpGet]
        [Route("{tenantId}/global-alerts/{alertScope}")]
        public async Task<IHttpActionResult> GetAllGlobalAlertInstances(int tenantId, int alertScope)
        {
            await new SynchronizationContextRemover();

            // The context comes from the request's User principal; its
            // GetBasePermissions(tenantId) result is what limits which global instances come back.
            IPointSecurityContext securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);

            // alertScope arrives as a plain int from the route and is cast to AlertScopeEnum; a C#
            // enum cast accepts any int, even one with no named member. ToList materializes the
            // result once, so the same list goes to the principal lookup and into the response.
            List<AlertInstanceDTO> allGlobalAlertInstances = (await _alertService.GetAllGlobalAlertInstances(tenantId,
                securityContext.GetBasePermissions(tenantId), (AlertScopeEnum)alertScope)).ToList();

            // Principals are resolved from the same list that is sent out as
            // ConfiguredAlertInstances.
            AlertPrincipalsDTO alertPrincipals = await _alertPrincipalService.GetPrincipalsFromAlerts(tenantId,
                allGlobalAlertInstances);

            EmailSettingsDto emailSettings = await _settingsService.GetEmailSettings(tenantId);
            // Only the IsValid flag reaches the client; the email settings themselves are not
            // returned.
            bool isMailConfigured = EmailSettingsDto.IsValid(emailSettings);

            // All four instance GET actions end with this same ResourceAlertsDTO shape; only the
            // instance list and the way it was filtered differ.
            return Ok(new ResourceAlertsDTO()
            {
                ConfiguredAlertInstances = allGlobalAlertInstances,
                SpecificMailPrincipalsPerAlert = alertPrincipals.SpecificMailPrincipalsPerAlert,
                FilterPrincipalsByPrincipalId = alertPrincipals.FilterPrincipalsByPrincipalId,
                IsEmailConfigured = isMailConfigured
            });
        }

        [HttpPost]
        [Route("{tenantId}/global-alerts")]
        public async Task<IHttpActionResult> InsertOrUpdateGlobalAlertInstances(int tenantId,
            InsertOrUpdateAlertInstancesDTO updateData)
        {
            await new SynchronizationContextRemover();

            IPointSecurityContext securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);

            // Unlike the GET actions, the whole security context is passed rather than a narrowed
            // permission set, and only ChangedAlertInstances from the body is forwarded.
            await _alertService.InsertOrUpdateGlobalAlertInstances(tenantId, securityContext,
                updateData.ChangedAlertInstances);

            // Ok() carries no body, so the client gets no updated instances back and has to call
            // the GET action to see them.
            return Ok();
        }

        [HttpGet]
        [Route("{tenantId}/site-alerts/{siteId}")]
        public async Task<IHttpActionResult> GetAllSiteAlertInstances(int tenantId, int siteId)
        {
            await new SynchronizationContextRemover();

            IPointSecurityContext securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);

            // siteId never reaches the service on its own: it is combined with the caller's site
            // permissions for this tenant through IntersectWith on a one-element array, and that
            // result is the only site argument.
            List<SiteAlertInstanceDTO> allSiteAlertInstances = (await _alertService.GetAllSiteAlertInstances(tenantId,
                securityContext.GetSitePermissions(tenantId).IntersectWith(new[] {siteId}))).ToList();

            AlertPrincipalsDTO alertPrincipals = await _alertPrincipalService.GetPrincipalsFromAlerts(tenantId,
                allSiteAlertInstances);

            EmailSettingsDto emailSettings = await _settingsService.GetEmailSettings(tenantId);
            bool isMailConfigured = EmailSettingsDto.IsValid(emailSettings);

            return Ok(new ResourceAlertsDTO()
            {
                ConfiguredAlertInstances = allSiteAlertInstances,
                SpecificMailPrincipalsPerAlert = alertPrincipals.SpecificMailPrincipalsPerAlert,
                FilterPrincipalsByPrincipalId = alertPrincipals.FilterPrincipalsByPrincipalId,
                IsEmailConfigured = isMailConfigured
            });
        }

        [HttpPost]
        [Route("{tenantId}/site-alerts/{siteId}")]
        public async Task<IHttpActionResult> InsertOrUpdateSiteAlertInstances(int tenantId, int siteId,
            InsertOrUpdateAlertInstancesDTO updateData)
        {
            await new SynchronizationContextRemover();

            IPointSecurityContext securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);

            // Here siteId is passed straight through, unlike the matching GET, where it only
            // appears through the intersected permissions.
            await _alertService.InsertOrUpdateSiteAlertInstances(tenantId, siteId, securityContext,
                updateData.ChangedAlertInstances);

            return Ok();
        }

        [HttpGet]
        [Route("{tenantId}/sp-object-alerts/{siteId}/{spObjectId}")]
        public async Task<IHttpActionResult> GetAllSpObjectAlertInstances(int tenantId, int siteId, int spObjectId)
        {
            await new SynchronizationContextRemover();

            IPointSecurityContext securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);

            // Uses the same site narrowing as GetAllSiteAlertInstances, with spObjectId passed as
            // is to pick the object.
            List<SpObjectAlertInstanceDTO> allSpObjectAlertInstances = (await _alertService.GetSpecificSpObjectAlertInstances(
                tenantId, securityContext.GetSitePermissions(tenantId).IntersectWith(new[] {siteId}), spObjectId))
                .ToList();

            AlertPrincipalsDTO alertPrincipals = await _alertPrincipalService.GetPrincipalsFromAlerts(tenantId,
                allSpObjectAlertInstances);

            EmailSettingsDto emailSettings = await _settingsService.GetEmailSettings(tenantId);
            bool isMailConfigured = EmailSettingsDto.IsValid(emailSettings);

            return Ok(new ResourceAlertsDTO()
            {
                ConfiguredAlertInstances = allSpObjectAlertInstances,
                SpecificMailPrincipalsPerAlert = alertPrincipals.SpecificMailPrincipalsPerAlert,
                FilterPrincipalsByPrincipalId = alertPrincipals.FilterPrincipalsByPrincipalId,
                IsEmailConfigured = isMailConfigured
            });
        }

        [HttpPost]
        [Route("{tenantId}/sp-object-alerts/{siteId}/{spObjectId}")]
        public async Task<IHttpActionResult> InsertOrUpdateSpObjectAlertInstances(int tenantId, int siteId,
            int spObjectId, InsertOrUpdateAlertInstancesDTO updateData)
        {
            await new SynchronizationContextRemover();

            IPointSecurityContext securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);

            await _alertService.InsertOrUpdateSpObjectAlertInstances(tenantId, siteId, spObjectId, securityContext,
                updateData.ChangedAlertInstances);

            return Ok();
        }

        [HttpGet]
        [Route("{tenantId}/users-alerts/{userId}")]
        public async Task<IHttpActionResult> GetAllUserAlertInstances(int tenantId, int userId)
        {
            await new SynchronizationContextRemover();

            IPointSecurityContext securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);

            // userId is narrowed against the caller's subordinates on this tenant through
            // IntersectWith, the same way siteId is narrowed against site permissions.
            List<UserAlertInstanceDTO> allUserAlertInstances = (await _alertService.GetAllUserAlertInstances(
                    tenantId, securityContext.GetSubordinates(tenantId).IntersectWith(new[] {userId})))
                .ToList();

            AlertPrincipalsDTO alertPrincipals = await _alertPrincipalService.GetPrincipalsFromAlerts(tenantId,
                allUserAlertInstances);

            EmailSettingsDto emailSettings = await _settingsService.GetEmailSettings(tenantId);
            bool isMailConfigured = EmailSettingsDto.IsValid(emailSettings);

            return Ok(new ResourceAlertsDTO()
            {
                ConfiguredAlertInstances = allUserAlertInstances,
                SpecificMailPrincipalsPerAlert = alertPrincipals.SpecificMailPrincipalsPerAlert,
                FilterPrincipalsByPrincipalId = alertPrincipals.FilterPrincipalsByPrincipalId,
                IsEmailConfigured = isMailConfigured
            });
        }

        [HttpPost]
        [Route("{tenantId}/users-alerts/{userId}")]
        public async Task<IHttpActionResult> InsertOrUpdateUserAlertInstances(int tenantId, int userId,
            InsertOrUpdateAlertInstancesDTO updateData)
        {
            await new SynchronizationContextRemover();

            IPointSecurityContext securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);

            await _alertService.InsertOrUpdateUserAlertInstances(tenantId, userId, securityContext,
                updateData.ChangedAlertInstances);

            return Ok();
        }

        [HttpGet]
        [Route("{tenantId}/notifications")]
        public async Task<IHttpActionResult> GetActiveAlertNotifications(int tenantId)
        {
            await new SynchronizationContextRemover();

            IPointSecurityContext securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);

            // The service filters notifications from the full security context, and its enumerable
            // is returned as given, without ToList.
            IEnumerable<AlertNotificationDTO> result =
                await _alertService.GetActiveAlertNotifications(tenantId, securityContext);

            return Ok(result);
        }

        [HttpPost]
        [Route("{tenantId}/resolve")]
        public async Task<IHttpActionResult> ResolveAlertHistoryInstances(int tenantId,
            ResolveAlertDTO resolveAlertData)
        {
            await new SynchronizationContextRemover();

            var context = _pointSecurityContextFactory.CreateSecurityContext(User);
            // tenantId is used only to find the caller's user on that tenant; a null result means
            // the caller has no user there.
            var user = context.GetUser(tenantId);

            if (user == null)
            {
                // Stops here with 400, so ResolveAlerts is never called with a null user.
                return BadRequest("User not found on tenant");
            }

            await _alertService.ResolveAlerts(user, resolveAlertData);

            return Ok();
        }

        [HttpPost]
        [Route("{tenantId}/disable")]
        public async Task<IHttpActionResult> DisableAlerts(int tenantId, List<int> alertIds)
        {
            await new SynchronizationContextRemover();

            var context = _pointSecurityContextFactory.CreateSecurityContext(User);
            var user = context.GetUser(tenantId);

            if (user == null)
            {
                return BadRequest("User not found on tenant");
            }

            // The alert ids from the body go to the service as sent, together with the user found
            // above.
            await _alertService.DisableAlerts(user, alertIds);

            return Ok();
        }
    }
}
