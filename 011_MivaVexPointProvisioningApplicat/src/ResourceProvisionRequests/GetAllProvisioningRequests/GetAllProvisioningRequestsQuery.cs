/*
 * Query for every provision request of one tenant. GetAllProvisioningRequestsQueryHandler answers
 * it with a sequence of ProvisioningRequestDto.
 */
using MediatR;
using System.Collections.Generic;
using MivaVex.Point.Application.SeedWork.Queries;
using MivaVex.Point.Provisioning.Application.Configuration;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetAllProvisioningRequests
{
    public class GetAllProvisioningRequestsQuery : IProvisioningQuery<IEnumerable<ProvisioningRequestDto>>
    {
        /// <summary>
        /// The setter is public, so the tenant can still be changed after construction.
        /// </summary>
        public int TenantId { get; set; }

        public GetAllProvisioningRequestsQuery(int tenantId)
        {
            TenantId = tenantId;
        }
    }
}
