/*
 * Handles a detection request for one tenant. It checks a run condition, looks up the tenant, and
 * builds an UnusedContentSyncManager with a back-end app-only authentication context. It fetches
 * the groups' unused-content data and records success or the error message in the tenants table.
 * Once the manager exists, a DetectUnusedContentReturnCommand is published to the application
 * queue whether the fetch succeeded or failed. Timing and a telemetry event follow only if no
 * exception escapes.
 */
using System;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.ApplicationTelemetry;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;
using MivaVex.SecurityManager.UnusedContentWorker.Database;
using MivaVex.SecurityManager.Base.Utilities;
using System.Diagnostics;
using MivaVex.SecurityManager.WorkerUtils;
using MivaVex.SecurityManager.WorkerUtils.Database.Enum;


namespace MivaVex.SecurityManager.UnusedContentWorker.Bus
{ 
    public class DetectUnusedContentCommandHandler : ICommandBusHandler<DetectUnusedContentCommand>
    {
        private readonly ICommandBus _bus;
        private readonly IHttpClientFactory _clientFactory;
        private readonly IGraphServiceClientFactory _graphServiceClientFactory;
        private readonly ITenantRepository _tenantRepository;
        private readonly ISettingsService _settingsService;
        private readonly IApplicationTelemetryService _applicationTelemetryService;

        public DetectUnusedContentCommandHandler(ICommandBus bus, IHttpClientFactory clientFactory, IGraphServiceClientFactory graphServiceClientFactory, ITenantRepository tenantRepository, ISettingsService settingsService, IApplicationTelemetryService applicationTelemetryService )
        {
            _bus = bus;
            _clientFactory = clientFactory;
            _graphServiceClientFactory = graphServiceClientFactory;
            _tenantRepository = tenantRepository;
            _settingsService = settingsService;
            _applicationTelemetryService = applicationTelemetryService;
        }
        public async Task Handle(DetectUnusedContentCommand command)
        {
           
            // An early return here skips the whole run: no status update, no return command and no
            // telemetry.
            if (!SqlHelper.ShouldRunUpdateOnUnusedContent(command.TenantId)) //check if run conditions are fulfilled
                return;

            // The command carries the database id, while the authentication context below uses the
            // tenant's own TenantId from this lookup. A failure here or in building the manager
            // escapes before the try, so no return command is sent.
            TenantInfo tenant = await _tenantRepository.GetTenantByDatabaseId(command.TenantId);

            string lastErrorMessage = null;
            var helper = new UnusedContentSyncManager(command.TenantId,
                _clientFactory,
                _graphServiceClientFactory,
                PointAuthenticationManager.Instance.CreateBackEndAppOnlyAuthenticationContext(tenant.TenantId),
                _settingsService);

            // Timing covers the fetch, the status update and the publish in finally.
            var stopWatch = Stopwatch.StartNew();
            try
            {

                await helper.FetchGroupsUnusedContentDataAsync(command.TenantId);

                SqlHelper.UpdateTenantsTable(command.TenantId, LastCrawlStatusEnum.Success);
            }
            catch (Exception e)
            {
                LogManager.WriteException(e);
                lastErrorMessage = e.Message;
                // The message is stored on the operation data so the telemetry event sent at the
                // end carries the failure.
                helper.UnusedContentDetectionOperationData.Error = lastErrorMessage;
                SqlHelper.UpdateTenantsTable(command.TenantId, LastCrawlStatusEnum.Error, lastErrorMessage);
            } 
            finally
            {
                // Runs after either branch, so callers get the return command even when detection
                // failed.
                await _bus.Publish(new DetectUnusedContentReturnCommand(command.TenantId), QueueNames.ApplicationQueue);
            }

            stopWatch.Stop();
            helper.UnusedContentDetectionOperationData.DurationInSeconds = stopWatch.Elapsed.TotalSeconds;
            _applicationTelemetryService.TrackEvent(helper.UnusedContentDetectionOperationData.ToTelemetryEvent());
        }


        /// <summary>
        /// Every message of this handler gets the same fixed priority.
        /// </summary>
        public int GetMessagePriority()
        {
            return 0;
        }
    }
}
