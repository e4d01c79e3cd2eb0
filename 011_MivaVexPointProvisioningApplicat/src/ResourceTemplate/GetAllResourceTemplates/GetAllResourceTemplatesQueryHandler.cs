/*
 * Answers the query for one tenant's resource templates by passing the request's tenant id to the
 * injected resource template queries and returning their base-info list unchanged.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using MivaVex.Point.Application.SeedWork.Queries;

namespace MivaVex.Point.Provisioning.Application.ResourceTemplate.GetAllResourceTemplates
{
    public class GetAllResourceTemplatesQueryHandler : IQueryHandler<GetAllResourceTemplatesQuery, List<ResourceTemplateDto>>
    {
        private readonly IResourceTemplateQueries _resourceTemplateQueries;

        public GetAllResourceTemplatesQueryHandler(IResourceTemplateQueries resourceTemplateQueries)
        {
            _resourceTemplateQueries = resourceTemplateQueries;
        }

        public Task<List<ResourceTemplateDto>> Handle(GetAllResourceTemplatesQuery request, CancellationToken cancellationToken)
        {
            var result = _resourceTemplateQueries.GetAllBaseInfo(request.TenantId);
            // GetAllBaseInfo returns its list directly, so the list is wrapped in an already
            // completed task to match the asynchronous handler signature.
            return Task.FromResult(result);
        }
    }
}
