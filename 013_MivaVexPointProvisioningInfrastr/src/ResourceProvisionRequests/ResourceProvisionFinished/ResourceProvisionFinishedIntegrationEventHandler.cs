/*
 * Runs after a resource has been provisioned. It loads the provision request, then the template
 * that request was made from, and hands the new resource's tenant, id and type to the crawl client
 * along with the template's policy ids and permissions review policy. The lookups must run in this
 * order because the template id comes from the request.
 */
using System.Linq;
using System.Threading.Tasks;
using MivaVex.Point.Provisioning.Infrastructure.Clients;
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.ProvisionResource.Integration;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates;

namespace MivaVex.Point.Provisioning.Infrastructure.ResourceProvisionRequests.ResourceProvisionFinished
{
    public class ResourceProvisionFinishedIntegrationEventHandler :
        IIntegrationEventHandler<ResourceProvisionFinishedIntegrationEvent>
    {
        private readonly ICrawlClient _crawlClient;
        private readonly IResourceTemplateRepository _resourceTemplateRepository;
        private readonly IResourceProvisionRequestRepository _resourceProvisionRequestRepository;

        public ResourceProvisionFinishedIntegrationEventHandler(ICrawlClient crawlClient,
            IResourceTemplateRepository resourceTemplateRepository, IResourceProvisionRequestRepository resourceProvisionRequestRepository)
        {
            _crawlClient = crawlClient;
            _resourceTemplateRepository = resourceTemplateRepository;
            _resourceProvisionRequestRepository = resourceProvisionRequestRepository;
        }

        /// <summary>
        /// If the provision type is anything other than Microsoft Team, both lookups still run and
        /// the crawl client then throws NotSupportedException.
        /// </summary>
        public async Task Handle(ResourceProvisionFinishedIntegrationEvent @event)
        {
            var provisionRequest =
                await _resourceProvisionRequestRepository.GetProvisionRequestById(
                    ResourceProvisionRequestId.Of(@event.ProvisionRequestId));
            var template =
                await _resourceTemplateRepository.GetById(ResourceTemplateId.Of(provisionRequest.TemplateId.Value));
            // Select yields a lazy sequence of the template's policy ids rather than a copied
            // list.
            await _crawlClient.ApplyPoliciesToNewResource(
                @event.TenantId, @event.CreatedResourceId, @event.ProvisionType,
                template.MivaVexPolicies.Select(x => x.PolicyId), template.PermissionsReviewPolicyId);
        }
    }
}
