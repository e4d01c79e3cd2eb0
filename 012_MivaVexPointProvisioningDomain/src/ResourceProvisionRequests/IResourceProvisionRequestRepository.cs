/*
 * Storage contract for provisioning requests: lookup by id is awaited, while add and update return
 * void.
 */
namespace MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;

public interface IResourceProvisionRequestRepository
{
    Task<ResourceProvisionRequest> GetProvisionRequestById(ResourceProvisionRequestId id);
    void UpdateProvisionRequest(ResourceProvisionRequest entity);
    void AddProvisionRequest(ResourceProvisionRequest entity);
    /// <summary>
    /// New request ids come from the repository, not from the caller.
    /// </summary>
    public ResourceProvisionRequestId GenerateNewProvisionRequestId();
}
