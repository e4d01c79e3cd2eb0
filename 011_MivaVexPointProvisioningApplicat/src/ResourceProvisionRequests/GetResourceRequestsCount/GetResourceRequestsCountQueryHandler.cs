/*
 * Answers GetResourceRequestsCountQuery by forwarding its tenant id and optional filters to
 * IResourceProvisioningRequestQueries.GetProvisioningRequestsCount.
 */
using MediatR;
using MivaVex.Point.Application.SeedWork.Queries;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetResourceRequestsCount
{
    public class GetResourceRequestsCountQueryHandler :IQueryHandler<GetResourceRequestsCountQuery, int>
    {
        private readonly IResourceProvisioningRequestQueries _queries;

        public GetResourceRequestsCountQueryHandler(IResourceProvisioningRequestQueries queries)
        {
            _queries = queries;
        }

        public Task<int> Handle(GetResourceRequestsCountQuery request, CancellationToken cancellationToken)
        {
            // All three values are passed explicitly, including nulls, so the interface's default
            // parameter values are never used on this path.
            return _queries.GetProvisioningRequestsCount(request.TenantId, request.ResourceType, request.State);
        }
    }
}
