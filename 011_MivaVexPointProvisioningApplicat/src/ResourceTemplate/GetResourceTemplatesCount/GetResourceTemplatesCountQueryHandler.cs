/*
 * Answers the template count query by passing the tenant id straight to the template queries. It
 * returns their task without awaiting it, so exceptions come out when the caller awaits.
 */
using System.Threading;
using System.Threading.Tasks;
using MivaVex.Point.Application.SeedWork.Queries;

namespace MivaVex.Point.Provisioning.Application.ResourceTemplate.GetResourceTemplatesCount
{
    public class GetResourceTemplatesCountQueryHandler : IQueryHandler<GetResourceTemplatesCountQuery, int>
    {
        private readonly IResourceTemplateQueries _queries;

        public GetResourceTemplatesCountQueryHandler(IResourceTemplateQueries queries)
        {
            _queries = queries;
        }
        public Task<int> Handle(GetResourceTemplatesCountQuery request, CancellationToken cancellationToken)
        {
            return _queries.GetResourceTemplatesCount(request.TenantId);
        }
    }
}
