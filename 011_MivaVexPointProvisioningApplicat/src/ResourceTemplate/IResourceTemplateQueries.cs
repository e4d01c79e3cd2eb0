using MivaVex.Point.Provisioning.Application.ResourceTemplate.GetAllResourceTemplates;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.Point.Provisioning.Application.ResourceTemplate
{
    /// <summary>
    /// Template read queries; GetAllBaseInfo is synchronous and takes no tenant id.
    /// </summary>
    public interface IResourceTemplateQueries
    {
        List<ResourceTemplateDto> GetAllBaseInfo();
        Task<int> GetResourceTemplatesCount(int tenantId);
    }
}
