using System.Collections.Generic;
using MediatR;
using MivaVex.Point.Application.SeedWork.Queries;
using MivaVex.Point.Provisioning.Application.Configuration;

namespace MivaVex.Point.Provisioning.Application.ResourceTemplate.GetAllResourceTemplates
{
    /// <summary>
    /// Asks for all resource templates of one tenant, returned as a list of ResourceTemplateDto.
    /// </summary>
    public class GetAllResourceTemplatesQuery : IProvisioningQuery<List<ResourceTemplateDto>>
    {
        public int TenantId { get; }
        public GetAllResourceTemplatesQuery(int tenantId)
        {
            TenantId = tenantId;
        }
    }
}
