namespace MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests.Events
{
    /// <summary>
    /// Raised when the approval of a request has finished with approval; handlers move the request on into provisioning.
    /// </summary>
    public class ResourceProvisionApprovalCompletedEvent : ResourceProvisionBaseEvent
    {
        public ResourceProvisionApprovalCompletedEvent(ResourceProvisionRequestId processId, ResourceProvisionTypeEnum type)
            : base(processId, type)
        {
        }
    }
}
