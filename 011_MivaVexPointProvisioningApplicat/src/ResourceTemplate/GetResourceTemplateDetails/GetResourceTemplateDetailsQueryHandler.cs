/*
 * Loads one resource template by id and maps it to a details DTO. If the query asks for it, it
 * also has the template preparer build a prepared object for the current user and returns the
 * derived DTO that carries that object. A missing template gives ResourceMissingException.
 */
using System.Threading;
using System.Threading.Tasks;
using MivaVex.Point.Application.SeedWork.Exceptions;
using MivaVex.Point.Application.SeedWork.Queries;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates;

namespace MivaVex.Point.Provisioning.Application.ResourceTemplate.GetResourceTemplateDetails
{
    public class GetResourceTemplateDetailsQueryHandler : IQueryHandler<GetResourceTemplateDetailsQuery, ResourceTemplateDetailsDto>
    {
        private readonly IResourceTemplateRepository _resourceTemplateRepository;
        private readonly IResourceTemplatePreparer _resourceTemplatePreparerClient;

        public GetResourceTemplateDetailsQueryHandler(IResourceTemplateRepository resourceTemplateRepository, IResourceTemplatePreparer resourceTemplatePreparer)
        {
            _resourceTemplateRepository = resourceTemplateRepository;
            _resourceTemplatePreparerClient = resourceTemplatePreparer;
        }


        public async Task<ResourceTemplateDetailsDto> Handle(GetResourceTemplateDetailsQuery request, CancellationToken cancellationToken)
        {
            var template = await _resourceTemplateRepository.GetById(ResourceTemplateId.Of(request.TemplateId));
            if (template == null)
            {
                throw new ResourceMissingException("Resource template", request.TemplateId);
            }

            // Without preparation the preparer is never called, so CurrentUserId plays no part in
            // the result.
            if (!request.PrepareResourceObject)
            {
                return new ResourceTemplateDetailsDto(template);
            }

            var preparedObject = await _resourceTemplatePreparerClient.GeneratePreparedObjectFromTemplate(template, request.CurrentUserId);

            // The generic argument here is the abstract PreparedObjectDto, so the runtime type is
            // ResourceTemplateDetailsWithPreparedObjectDto<PreparedObjectDto>.
            return new ResourceTemplateDetailsWithPreparedObjectDto<PreparedObjectDto>(template, preparedObject);
        }
    }
}
