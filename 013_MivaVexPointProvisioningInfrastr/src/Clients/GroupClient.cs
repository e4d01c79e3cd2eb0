/*
 * Reports whether a mail nickname is already taken in a tenant, counting both an existing group
 * found through Microsoft Graph and an active team provisioning request. It resolves the tenant's
 * GUID from the numeric id, builds a back-end app-only authentication context, and creates a Graph
 * client for each call.
 */
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;
using System.Threading.Tasks;

namespace MivaVex.Point.Provisioning.Infrastructure.Clients
{
    internal class GroupClient : IGroupClient
    {
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IGraphServiceClientFactory _graphServiceClientFactory;
        private readonly ITenantRepository _tenantRepository;
        private readonly IResourceProvisioningRequestQueries _resourceProvisioningRequestQueries;

        public GroupClient(IHttpClientFactory httpClientFactory, IGraphServiceClientFactory graphServiceClientFactory, ITenantRepository tenantRepository, IResourceProvisioningRequestQueries resourceProvisioningRequestQueries)
        {
            _httpClientFactory = httpClientFactory;
            _graphServiceClientFactory = graphServiceClientFactory;
            _tenantRepository = tenantRepository;
            _resourceProvisioningRequestQueries = resourceProvisioningRequestQueries;
        }

        /// <summary>
        /// The numeric tenantId serves twice: it is looked up to get the GUID for authentication,
        /// and it is passed as is to the provisioning request query.
        /// </summary>
        public async Task<bool> GroupWithMailNicknameExists(string mailNickname, int tenantId)
        {
            var tenantGuid = await _tenantRepository.GetTenantGuid(tenantId);
            var authenticationContext = PointAuthenticationManager.Instance.CreateBackEndAppOnlyAuthenticationContext(tenantGuid);
            var microsoftGraphClient = new MicrosoftGraphClient(authenticationContext, _httpClientFactory, _graphServiceClientFactory, false);

            // Both tasks are started before any waiting, so the Graph lookup and the request query
            // run concurrently.
            var existingGroupTask = microsoftGraphClient.GroupWithMailNicknameExists(mailNickname);
            var existingProvisionRequestTask = _resourceProvisioningRequestQueries.HasActiveTeamRequestWithMailNickname(tenantId, mailNickname);

            Task.WaitAll(existingGroupTask, existingProvisionRequestTask);

            // The nickname counts as taken if either source reports it; for example, no existing
            // group but an active team request still gives true.
            return existingGroupTask.Result ||
                   existingProvisionRequestTask.Result;
        }
    }
}
