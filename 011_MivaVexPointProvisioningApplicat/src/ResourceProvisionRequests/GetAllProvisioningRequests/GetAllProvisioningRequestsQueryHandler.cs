/*
 * Answers GetAllProvisioningRequestsQuery by passing the tenant id straight to
 * IResourceProvisioningRequestQueries.GetProvisioningRequests. No filtering or mapping happens
 * here.
 */
using MediatR;
using MivaVex.Point.Application.SeedWork.Queries;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetAllProvisioningRequests
{
    public class GetAllProvisioningRequestsQueryHandler 
        : IQueryHandler<GetAllProvisioningRequestsQuery, IEnumerable<ProvisioningRequestDto>>
    {
        private readonly IResourceProvisioningRequestQueries _queries;

        public GetAllProvisioningRequestsQueryHandler(IResourceProvisioningRequestQueries queries)
        {
            _queries = queries;
        }

        public Task<IEnumerable<ProvisioningRequestDto>> Handle(GetAllProvisioningRequestsQuery request, CancellationToken cancellationToken)
        {
            // The task is returned without being awaited, so any exception surfaces where the
            // caller awaits it. The cancellation token is not passed on.
            return _queries.GetProvisioningRequests(request.TenantId);
        }
    }
}
