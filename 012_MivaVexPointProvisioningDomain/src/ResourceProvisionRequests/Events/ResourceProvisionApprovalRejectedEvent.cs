namespace MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests.Events
{
    /// <summary>
    /// Raised when the approval of a request has been rejected.
    /// </summary>
    public class ResourceProvisionApprovalRejectedEvent : ResourceProvisionBaseEvent
    {
        public ResourceProvisionApprovalRejectedEvent(ResourceProvisionRequestId processId, ResourceProvisionTypeEnum type)
            : base(processId, type)
        {
        }
    }
}
