/*
 * Storage contract for resource templates: lookup and removal by id are awaited, add and update
 * return void, and NextId issues new ids.
 */
namespace MivaVex.Point.Provisioning.Domain.ResourceTemplates;

public interface IResourceTemplateRepository
{
    Task<ResourceTemplate> GetById(ResourceTemplateId id);
    Task RemoveById(ResourceTemplateId id);
    void Add(ResourceTemplate policy);
    void Update(ResourceTemplate resourceTemplate);
    ResourceTemplateId NextId();
}
