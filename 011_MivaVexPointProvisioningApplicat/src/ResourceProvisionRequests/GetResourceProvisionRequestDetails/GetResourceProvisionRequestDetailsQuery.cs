/*
 * Query for the details of a single provision request, identified by its int id and answered with
 * a ResourceProvisionRequestDetailsDto.
 */
using MivaVex.Point.Application.SeedWork.Queries;
using MivaVex.Point.Provisioning.Application.Configuration;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetResourceProvisionRequestDetails
{
    public class GetResourceProvisionRequestDetailsQuery: IProvisioningQuery<ResourceProvisionRequestDetailsDto>
    {
        /// <summary>
        /// The property is get-only, so the id is fixed at construction.
        /// </summary>
        public int RequestId { get; }
        
        public GetResourceProvisionRequestDetailsQuery(int requestId)
        {
            RequestId = requestId;
        }
    }
}
