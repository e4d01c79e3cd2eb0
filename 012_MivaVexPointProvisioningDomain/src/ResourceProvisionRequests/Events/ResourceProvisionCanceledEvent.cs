namespace MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests.Events
{
    /// <summary>
    /// Raised each time a request is cancelled.
    /// </summary>
    public class ResourceProvisionCanceledEvent : ResourceProvisionBaseEvent
    {
        public ResourceProvisionCanceledEvent(ResourceProvisionRequestId processId, ResourceProvisionTypeEnum type)
            : base(processId, type)
        {
        }
    }
}
