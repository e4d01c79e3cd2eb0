/*
 * Builds a PreparedObjectDto from a domain resource template for a given user id. The template
 * type is fully qualified because ResourceTemplate also names this namespace.
 */
using System.Threading.Tasks;
using MivaVex.Point.Provisioning.Application.ResourceTemplate.GetResourceTemplateDetails;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates;

namespace MivaVex.Point.Provisioning.Application.ResourceTemplate
{
    public interface IResourceTemplatePreparer
    {
        Task<PreparedObjectDto> GeneratePreparedObjectFromTemplate(MivaVex.Point.Provisioning.Domain.ResourceTemplates.ResourceTemplate template, int currentUserId);
    }
}
