using MediatR;
using MivaVex.Point.Application.SeedWork.Queries;
using MivaVex.Point.Provisioning.Application.Configuration;

namespace MivaVex.Point.Provisioning.Application.ResourceTemplate.GetResourceTemplatesCount
{
    /// <summary>
    /// Asks for the number of resource templates in one tenant.
    /// </summary>
    public class GetResourceTemplatesCountQuery : IProvisioningQuery<int>
    {
        public int TenantId { get; set; }

        public GetResourceTemplatesCountQuery(int tenantId)
        {
            TenantId = tenantId;
        }
    }
}
