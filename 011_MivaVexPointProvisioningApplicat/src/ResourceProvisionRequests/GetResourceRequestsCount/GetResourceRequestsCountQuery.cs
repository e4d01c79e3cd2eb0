using MediatR;
using MivaVex.Point.Application.SeedWork.Queries;
using MivaVex.Point.Provisioning.Application.Configuration;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetResourceRequestsCount
{
    /// <summary>
    /// Counting query over one tenant's provision requests. It carries optional type and state
    /// filters for GetResourceRequestsCountQueryHandler.
    /// </summary>
    public class GetResourceRequestsCountQuery :IProvisioningQuery<int>
    {
        public int TenantId { get; set; }
        public ResourceProvisionTypeEnum? ResourceType { get; set; }
        public ResourceProvisionStateEnum? State { get; set; }

        /// <summary>
        /// Type and state default to null. For example, passing only a tenant id leaves both
        /// filters null, and they are handed on unchanged.
        /// </summary>
        public GetResourceRequestsCountQuery(int tenantId, ResourceProvisionTypeEnum? resourceType = null, ResourceProvisionStateEnum? state = null)
        {
            TenantId = tenantId;
            ResourceType = resourceType;
            State = state;
        }
    }
}
