/*
 * Deletes a resource template, but refuses while any provisioning request based on it is still
 * active. It looks the template up first to check the tenant, then asks the request queries about
 * active requests, and only then removes the template by id.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Application.SeedWork.Exceptions;
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates;

namespace MivaVex.Point.Provisioning.Application.ResourceTemplate.DeleteResourceTemplate
{
    public class DeleteResourceTemplateCommandHandler : ICommandHandler<DeleteResourceTemplateCommand>
    {
        private readonly IResourceTemplateRepository _resourceTemplateRepository;
        private readonly IResourceProvisioningRequestQueries _resourceProvisioningRequestQueries;

        public DeleteResourceTemplateCommandHandler(IResourceTemplateRepository resourceTemplateRepository, IResourceProvisioningRequestQueries resourceProvisioningRequestQueries)
        {
            _resourceTemplateRepository = resourceTemplateRepository;
            _resourceProvisioningRequestQueries = resourceProvisioningRequestQueries;
        }
        
        public async Task<Unit> Handle(DeleteResourceTemplateCommand request, CancellationToken cancellationToken)
        {
            var template = await _resourceTemplateRepository.GetById(ResourceTemplateId.Of(request.ResourceTemplateId));
            // A template owned by another tenant is reported as missing, in the same way as an id
            // that does not exist.
            if (template != null && template.TenantId.Value != request.TenantId)
            {
                throw new ResourceMissingException("Resource template", request.ResourceTemplateId);
            }
            // Active requests are looked up by the raw template id.
            var hasActiveRequests = await _resourceProvisioningRequestQueries.HasActiveProvisioningRequests(request.ResourceTemplateId);
            if (hasActiveRequests)
            {
                // Thrown before RemoveById, so a template that still has active requests stays in
                // place.
                throw new ExistingActiveRequestException();
            }
            
            await _resourceTemplateRepository.RemoveById(ResourceTemplateId.Of(request.ResourceTemplateId));
            return Unit.Value;
        }
    }
}
