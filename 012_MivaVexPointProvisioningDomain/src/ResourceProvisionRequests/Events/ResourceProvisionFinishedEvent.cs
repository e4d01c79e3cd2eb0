/*
 * Immutable record of a finished provisioning run: get-only properties, set once in the
 * constructor, add the created resource's Guid and the tenant id to the request id and type held
 * by the base event.
 */
namespace MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests.Events;

public class ResourceProvisionFinishedEvent : ResourceProvisionBaseEvent
{
    public Guid CreatedResourceId { get; }
    public int TenantId { get; }

    public ResourceProvisionFinishedEvent(ResourceProvisionRequestId processId, ResourceProvisionTypeEnum type, Guid createdResourceId, int tenantId) : base(processId, type)
    {
        CreatedResourceId = createdResourceId;
        TenantId = tenantId;
    }
}
