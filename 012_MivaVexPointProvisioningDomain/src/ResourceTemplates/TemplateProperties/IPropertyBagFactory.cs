/*
 * Contract that builds a TemplatePropertyBag from a set of template properties and the resource
 * type they apply to.
 */
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;

namespace MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateProperties;

public interface IPropertyBagFactory
{
    public TemplatePropertyBag Create(IEnumerable<ITemplateProperty> properties, ResourceProvisionTypeEnum type);
}
