/*
 * Web API controller under the "tenants" route that queues tenant syncs, returns sharing settings,
 * connects and disconnects tenants, and returns re-consent data. Each action first awaits a new
 * SynchronizationContextRemover, then hands the work to the tenant service, repository or command
 * bus. Connecting is the exception: the request returns Ok at once, while a background task
 * connects the tenant, updates settings and reports progress through the notifier. The whole
 * controller carries the LicenseStatus attribute, and several actions also carry OnlyGAPolicy.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using MivaVex.SecurityManager.Application.Bus;
using MivaVex.SecurityManager.Base.DTO.Tenant;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.TaskMaster;

namespace MivaVex.SecurityManager.Application.ApiControllers
{
    [RoutePrefix("tenants")]
    [LicenseStatus]
    public class TenantsController : ApiController
    {
        private readonly ICommandBus _commandBus;
        private readonly ITenantRepository _tenantRepository;
        private readonly ITenantService _tenantService;
        private readonly ISettingsService _settingsService;
        private readonly IConnectTenantProgressNotifier _connectTenantProgressNotifier;

        /// <summary>
        /// Stores the injected dependencies as given; no action creates its own.
        /// </summary>
        public TenantsController(ICommandBus commandBus, ITenantRepository tenantRepository, ITenantService tenantService, ISettingsService settingsService, IConnectTenantProgressNotifier connectTenantProgressNotifier)
        {
            _commandBus = commandBus;
            _tenantRepository = tenantRepository;
            _tenantService = tenantService;
            _settingsService = settingsService;
            _connectTenantProgressNotifier = connectTenantProgressNotifier;
        }

        [Route("{tenantDatabaseId}/sync-tenant")]
        [HttpPost]
        public async Task<IHttpActionResult> SyncTenant(int tenantDatabaseId)
        {
            await new SynchronizationContextRemover();
            // The tenant record is read only for its ScanOneDrive flag, which goes into the
            // command together with the id.
            var tenantInfo = this._tenantRepository.GetTenantById(tenantDatabaseId);
            


            // Returns once the command is published to the TaskMaster sync queue, not when the
            // sync itself finishes.
            await _commandBus.Publish(
                new AutoDiscoverPriorityCommand(tenantDatabaseId, tenantInfo.ScanOneDrive),
                ServiceBusParameters.ServiceBusTaskMasterSyncQueueName, 10);

            return Ok();
        }

        [Route("{tenantDatabaseId}/sharing-settings")]
        [HttpGet]
        [OnlyGAPolicy]
        public async Task<IHttpActionResult> GetTenantSharingSettings(int tenantDatabaseId,
            [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            // The authentication context is bound from the access token and passed on with the
            // tenant id.
            var result = await _tenantService.GetTenantSharingSettings(tenantDatabaseId, authenticationContext);

            return Ok(result);
        }

        [Route("connect")]
        [HttpPost]
        [AllowAnonymous]
        public async Task<IHttpActionResult> ConnectTenant([FromBody] ConnectTenantDTO connectTenantData)
        {
            await new SynchronizationContextRemover();
            // Not awaited, so the client gets Ok before the connection is made and learns the
            // outcome only through the progress notifier.
            ConnectTenantWithProgress(connectTenantData);
            
            return Ok();
        }

        #pragma warning disable 4014
        private void ConnectTenantWithProgress(ConnectTenantDTO connectTenantData)
        {
            // The task is stored in vt but never awaited; the try/catch inside it is the only
            // place its failures are handled.
            var vt = Task.Run(async () =>
            {
                try
                {
                    var operationResult = await _tenantService.ConnectTenant(connectTenantData);

                    // A true Item2 is reported as an Error with status 403, and the return skips
                    // every settings step below.
                    if (operationResult.Item2)
                    {
                        _connectTenantProgressNotifier.NotifyConnectTenantProgress(new ConnectingTenantProgressDTO()
                        {
                            ProgressState = ProgressActionStateEnum.Error,
                            ErrorStatus = 403
                        });

                        return;
                    }

                    // The application URI is taken from the request that started the connection,
                    // and is set only after a successful connect.
                    await _settingsService.UpdateApplicationUri(Request.RequestUri);

                    // Clearing the cache comes after the URI update and before the settings-update
                    // command is published to the backend sync queue.
                    _settingsService.ClearCache();

                    await _commandBus.Publish(new SettingsUpdateCommand(false),
                        Parameters.BackendSyncQueueName);

                    // Finished is sent only after the connect, URI update, cache clear and publish
                    // have all completed without an exception.
                    _connectTenantProgressNotifier.NotifyConnectTenantProgress(
                        new ConnectingTenantProgressDTO() {ProgressState = ProgressActionStateEnum.Finished});
                }
                catch (Exception ex)
                {
                    // An exception from any step is reported as an Error carrying only its
                    // message, with no status code.
                    _connectTenantProgressNotifier.NotifyConnectTenantProgress(new ConnectingTenantProgressDTO()
                        {ProgressState = ProgressActionStateEnum.Error, ErrorMessage = ex.Message});
                }
            });
        }

        [Route("disconnect")]
        [HttpPost]
        [OnlyGAPolicy]
        public async Task<IHttpActionResult> DisconnectTenant([FromBody] Guid tenantGuid)
        {
            await new SynchronizationContextRemover();
            // Whatever the service returns for the tenant GUID becomes the response body.
            var tenantDisconnectData = await _tenantService.DisconnectTenant(tenantGuid);

            return Ok(tenantDisconnectData);
        }

        [Route("reconsent-data/{tenantGuid}")]
        [HttpGet]
        [OnlyGAPolicy]
        public async Task<IHttpActionResult> GetTenantReConsentData(Guid tenantGuid)
        {
            await new SynchronizationContextRemover();
            // The re-consent data is fetched with a plain synchronous call, and its result is
            // returned directly.
            return Ok(_tenantService.GetTenantReConsentData(tenantGuid));
        }
    }
}
