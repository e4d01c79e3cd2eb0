/*
 * Base for provision request domain events. Its only constructor requires the request id and the
 * provision type, so every derived event names the request and the kind of resource it concerns.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests.Events
{
    public class ResourceProvisionBaseEvent: DomainEvent
    {
        public ResourceProvisionRequestId RequestId { get; }
        public ResourceProvisionTypeEnum ProvisionType { get; }

        public ResourceProvisionBaseEvent(ResourceProvisionRequestId requestId, ResourceProvisionTypeEnum type) {
            RequestId = requestId;
            ProvisionType = type;
        }
    }
}
