/*
 * Contract that performs a provisioning request asynchronously and returns a Guid as its result.
 */
namespace MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;

public interface IResourceProvisionService
{
    public Task<Guid> ProvisionResource(ResourceProvisionRequest provisionRequest);
}
