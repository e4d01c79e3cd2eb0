using MivaVex.Point.Provisioning.Application.ResourceTemplate.GetAllResourceTemplates;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.Point.Provisioning.Application.ResourceTemplate
{
    /// <summary>
    /// Template read queries; GetAllBaseInfo is synchronous and reads the templates of one tenant.
    /// </summary>
    public interface IResourceTemplateQueries
    {
        List<ResourceTemplateDto> GetAllBaseInfo(int tenantId);
        Task<int> GetResourceTemplatesCount(int tenantId);
    }
}
