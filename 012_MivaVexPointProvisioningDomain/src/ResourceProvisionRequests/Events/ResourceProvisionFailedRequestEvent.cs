/*
 * Event adding no data of its own: it passes the request id and provision type to
 * ResourceProvisionBaseEvent, so only its type distinguishes it.
 */
using Newtonsoft.Json.Linq;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests.Events
{
    public class ResourceProvisionFailedRequestEvent : ResourceProvisionBaseEvent
    {
        public ResourceProvisionFailedRequestEvent(ResourceProvisionRequestId processId,
            ResourceProvisionTypeEnum type) : base(processId, type)
        {
        }
    }
}
