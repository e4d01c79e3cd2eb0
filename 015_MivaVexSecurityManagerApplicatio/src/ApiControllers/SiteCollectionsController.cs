/*
 * Web API controller under site-collections that reports site loading states and site
 * administrators and queues priority refreshes of sites. The refresh endpoints do not refresh
 * anything themselves. They publish UpdateSiteToPriorityRefreshCommand messages to the task-master
 * sync queue, passing DefaultSchedulingTimeSeconds, and each message carries the site's connected
 * unified group object id when one is found. The class-level LicenseStatus attribute gates every
 * action.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using MivaVex.SecurityManager.Application.Bus;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Business.LoadingStateService;
using MivaVex.SecurityManager.SPO.Utilities;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using System;
using System.Linq;
using System.Web.Http;
namespace MivaVex.SecurityManager.Application.ApiControllers
{
    /// <summary>
    /// Get information about site colleciton details
    /// </summary>
    [RoutePrefix("site-collections")]
    [LicenseStatus]
    public class SiteCollectionsController : ApiController
    {
        /// <summary>
        /// Passed as the scheduling argument of every refresh publish in this controller.
        /// </summary>
        private const int DefaultSchedulingTimeSeconds = 10;

        private readonly ISitesRepository _sitesRepository;
        private readonly ICommandBus _commandBus;
        private readonly IUnifiedGroupsRepository _groupsRepository;
        private readonly IPointSecurityContextFactory _pointSecurityContextFactory;
        private readonly ILoadingStateService _loadingStateService;

        public SiteCollectionsController(ISitesRepository sitesRepository,
            IUnifiedGroupsRepository groupsRepository,
            IPointSecurityContextFactory pointSecurityContextFactory,
            ICommandBus commandBus, ILoadingStateService loadingStateService)
        {
            _sitesRepository = sitesRepository;
            _groupsRepository = groupsRepository;
            _commandBus = commandBus;
            _pointSecurityContextFactory = pointSecurityContextFactory;
            _loadingStateService = loadingStateService;
        }

      /// <summary>
      /// Gets site loading state for provided tenant Id 
      /// </summary>
      /// <param name="tenantId"></param>
      /// <returns></returns>
      [Route("{tenantId}/site-details")]
      [HttpGet]
      public async Task<IHttpActionResult> GetSiteDetailsAsync(int tenantId)
      {
        await new SynchronizationContextRemover();

        // The caller's security context goes with the tenant id to the loading-state service.
        var securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);
        var siteDetails =  await _loadingStateService.GetSiteLoadingStates(tenantId, securityContext);

        return Ok(siteDetails);
      }

      /// <summary>
      /// Single-site variant: the ids come from the route, and the group is looked up
      /// synchronously.
      /// </summary>
      [Route("refresh/{tenantDatabaseId}/{siteDatabaseId}")]
        [HttpGet]
        public async Task<IHttpActionResult> PriorityRefreshObject(int tenantDatabaseId, int siteDatabaseId)
        {
            await new SynchronizationContextRemover();

            // Resolves the unified group connected to this site, if any, so the command can
            // include it.
            var objectGuid = _groupsRepository.GetUnifiedGroupObjectIdByConnectedSiteId(siteDatabaseId);

            await _commandBus.Publish(
                new UpdateSiteToPriorityRefreshCommand(tenantDatabaseId, siteDatabaseId, objectGuid),
                ServiceBusParameters.ServiceBusTaskMasterSyncQueueName,
                DefaultSchedulingTimeSeconds);

            return Ok();
        }

        /// <summary>
        /// Batch variant: the site id array comes from the request body, because Web API binds
        /// arrays from the body by default.
        /// </summary>
        [Route("refresh/{tenantDatabaseId}")]
        [HttpPost]
        public async Task<IHttpActionResult> PriorityRefreshObject(int tenantDatabaseId, int[] siteDatabaseId)
        {
            await new SynchronizationContextRemover();

            // All connected groups are fetched in one call and then matched per site below,
            // instead of one lookup per site.
            var groupObjects = await _groupsRepository.GetUnifiedGroupByConnectedSiteIdAsync(siteDatabaseId);

            foreach (var siteDbId in siteDatabaseId)
            {
                // A site with no connected group gets a null group id; a site id repeated in the
                // array is published once for each occurrence.
                var groupResult = groupObjects.FirstOrDefault(x => x.ConnectedSiteCollectionID == siteDbId);

                // Commands are published one at a time; if a publish throws, the commands already
                // sent stay queued and the rest are not sent.
                await _commandBus.Publish(
                    new UpdateSiteToPriorityRefreshCommand(tenantDatabaseId, siteDbId, groupResult?.GroupObjectID),
                    ServiceBusParameters.ServiceBusTaskMasterSyncQueueName,
                    DefaultSchedulingTimeSeconds);
            }

            return Ok();
        }

      /// <summary>
      /// Gets admins of a site specified by internal db ID
      /// </summary>
      /// <param name="siteId"></param>
      /// <returns></returns>
      [Route("{siteId}/site-administrators")]
      [HttpGet]
      public async Task<IHttpActionResult> GetSiteAdmins(int siteId)
      {
        await new SynchronizationContextRemover();

        // The internal site id goes to the repository as is, and its result is returned as 200.
        var peoplePickerAdmins = await _sitesRepository.GetPeoplePickerMappedSiteAdmins(siteId);
        return Ok(peoplePickerAdmins);
      }
    }
}
