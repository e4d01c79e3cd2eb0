/*
 * Event with no fields of its own that forwards the request id and provision type unchanged to
 * ResourceProvisionBaseEvent.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests.Events
{
    public class ResourceProvisionStartingEvent : ResourceProvisionBaseEvent
    {
        public ResourceProvisionStartingEvent(ResourceProvisionRequestId processId, ResourceProvisionTypeEnum type)
            : base(processId, type)
        {
        }
    }
}
