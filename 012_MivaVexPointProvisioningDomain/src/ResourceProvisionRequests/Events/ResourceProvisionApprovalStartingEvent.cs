/*
 * Domain event raised when a provision request enters approval. On top of the request id and type,
 * it carries the requester, the policy that governs the approval and the name of the item to
 * approve.
 */
namespace MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests.Events
{
    public class ResourceProvisionApprovalStartingEvent: ResourceProvisionBaseEvent
    {


        public int RequesterId { get; private set; }

        public int PolicyId { get; private set; }
        
        public string ApprovableItemName { get; private set; }

        public ResourceProvisionApprovalStartingEvent(ResourceProvisionRequestId processId, ResourceProvisionTypeEnum type, int requesterId, int policyId, string approvableItemName)
            :base(processId, type) {
            RequesterId = requesterId;
            PolicyId = policyId;
            ApprovableItemName = approvableItemName;
        }
    }
}
