/*
 * Creates a Microsoft Team for a provision request through Microsoft Graph and returns the new
 * team's id. It looks up the tenant and opens an app-only back-end authentication context for it.
 * It then creates a Microsoft 365 group and converts that group into a team, retrying only the
 * conversion. Any exception is logged once at the public entry point and rethrown. Only the
 * Microsoft Team provision type is handled.
 */
using System;
using System.Threading.Tasks;
using MivaVex.Point.Provisioning.Infrastructure.Clients;
using MivaVex.Point.Domain.SeedWork;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Domain.ValueObjects.MicrosoftTeams;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;
using Unity;

namespace MivaVex.Point.Provisioning.Infrastructure.ResourceProvisionRequests
{
    internal class ResourceProvisionService : IResourceProvisionService
    {
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IGraphServiceClientFactory _graphServiceClient;
        private readonly ITenantRepository _tenantRepository;


        public ResourceProvisionService(IHttpClientFactory httpClientFactory, IGraphServiceClientFactory graphServiceClientFactory, ITenantRepository tenantRepository)
        {
            _httpClientFactory = httpClientFactory;
            _graphServiceClient = graphServiceClientFactory;
            _tenantRepository = tenantRepository;
        }
        
        public async Task<Guid> ProvisionResource(ResourceProvisionRequest provisionRequest)
        {
            try
            {
                return await innerProvisionResource(provisionRequest);
            }
            catch (Exception exception)
            {
                LogManager.WriteException(exception, "Error while provisioning");
                // A bare throw keeps the original stack trace. Failures from the team step arrive
                // here only after all retries are used.
                throw;
            }
        }

        private async Task<Guid> innerProvisionResource(ResourceProvisionRequest provisionRequest)
        {
            // The authentication context is built from the tenant record's TenantId, not directly
            // from the request's TenantId.
            var tenantInfo = _tenantRepository.GetTenantById(provisionRequest.TenantId);
            PointAuthenticationManager authenticationManager = PointAuthenticationManager.Instance;
            // The tenant lookup and context creation happen before the type switch, so even an
            // unsupported type does both before throwing.
            IPointAuthenticationContext authenticationContext =
                authenticationManager.CreateBackEndAppOnlyAuthenticationContext(tenantInfo.TenantId);

            switch (provisionRequest.ResourceProvisionType)
            {
                case ResourceProvisionTypeEnum.MicrosoftTeam:
                    return await provisionMicrosoftTeam(provisionRequest, authenticationContext);
                default:
                    throw new NotSupportedException($"Provisioning not defined for type {provisionRequest.ResourceProvisionType}");
            }
        }
        
        private async Task<Guid> provisionMicrosoftTeam(ResourceProvisionRequest provisionRequest, IPointAuthenticationContext authenticationContext)
        {
            var provisionObject = provisionRequest.ProvisionObject as MicrosoftTeam;

            var microsoftGraphClient = new MicrosoftGraphClient(authenticationContext, _httpClientFactory, _graphServiceClient, false);
            // The group must exist first because its id is bound into the team request. Only the
            // team step is retried, so a failure while creating the group propagates at once.
            var createdGroupId = await microsoftGraphClient.CreateGroup(new CreateO365GroupRequest(provisionObject)); 
            var createdTeamId = await createTeamFromGroupWithRetry(microsoftGraphClient, new CreateTeamFromGroupRequest(provisionObject, createdGroupId)); 

            return createdTeamId;
        }

        /// <summary>
        /// The first call passes retryCount 0, and each failure waits 30 seconds and recurses with
        /// the next count. A failure at count 5 rethrows, so there are six attempts and 150 seconds
        /// of waiting in total.
        /// </summary>
        private async Task<Guid> createTeamFromGroupWithRetry(MicrosoftGraphClient microsoftGraphClient,
            CreateTeamFromGroupRequest createTeamFromGroup, int retryCount = 0)
        {
            try
            {
                // Graph returns both a team id and an operation id. The operation is resolved
                // before the team id is returned, so a retry repeats both the creation call and
                // the resolution.
                var (teamId, operationId) = await microsoftGraphClient.CreateTeamFromGroup(createTeamFromGroup);
                await microsoftGraphClient.ResolveAsyncTeamOperation(teamId, operationId);
                return teamId;
            }
            catch
            {
                if (retryCount < 5)
                {
                    await Task.Delay(TimeSpan.FromSeconds(30));
                    return await createTeamFromGroupWithRetry(microsoftGraphClient, createTeamFromGroup, ++retryCount);
                }

                // The exception rethrown is the one from the last attempt; earlier failures are
                // not kept.
                throw;
            }
        }
    }
}
