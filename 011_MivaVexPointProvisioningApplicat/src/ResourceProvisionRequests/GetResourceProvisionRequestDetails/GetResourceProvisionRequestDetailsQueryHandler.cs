/*
 * Answers GetResourceProvisionRequestDetailsQuery by handing the request id to
 * IResourceProvisioningRequestQueries.GetProvisionRequestDetails. No extra lookup or mapping
 * happens in this class.
 */
using MivaVex.Point.Application.SeedWork.Queries;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetResourceProvisionRequestDetails
{
    public class GetResourceProvisionRequestDetailsQueryHandler 
        : IQueryHandler<GetResourceProvisionRequestDetailsQuery, ResourceProvisionRequestDetailsDto>
    {
        private readonly IResourceProvisioningRequestQueries _resourceProvisioningRequestQueries;

        public GetResourceProvisionRequestDetailsQueryHandler(
            IResourceProvisioningRequestQueries resourceProvisioningRequestQueries)
        {
            _resourceProvisioningRequestQueries = resourceProvisioningRequestQueries;
        }

        public Task<ResourceProvisionRequestDetailsDto> Handle(GetResourceProvisionRequestDetailsQuery request, CancellationToken cancellationToken)
        {
            // The task is returned unawaited and the cancellation token is not forwarded. Whatever
            // the queries implementation yields for an unknown id reaches the caller as is.
            return _resourceProvisioningRequestQueries.GetProvisionRequestDetails(request.RequestId);
        }
    }
}
