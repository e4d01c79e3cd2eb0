/*
 * Publishes an approval request reaching an approver at a given stage as an integration event,
 * carrying the request, approver and stage ids as plain ints.
 */
using Newtonsoft.Json;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;
using MivaVex.Point.Approvals.Domain.ApprovalRequests.Events;

namespace MivaVex.Point.Approvals.Application.ApprovalRequests.SubmitApprovalRequest.Integration
{
    internal class ApprovalRequestedIntegrationEvent : IntegrationEvent<ApprovalRequestedEvent>
    {
        public int RequestId { get; private set; }
        public int ApproverId { get; private set; }
        public int StageId { get; private set; } 

        /// <summary>
        /// Json.NET uses this constructor when deserializing, matching each parameter to a property
        /// by name.
        /// </summary>
        [JsonConstructor]
        public ApprovalRequestedIntegrationEvent(int requestId, int approverId, int stageId)
        {
            RequestId = requestId;
            ApproverId = approverId;
            StageId = stageId;
        }

        /// <summary>
        /// Unwraps each typed id from the domain event into its int value.
        /// </summary>
        public ApprovalRequestedIntegrationEvent(ApprovalRequestedEvent domainEvent) : base(domainEvent)
        {
            RequestId = domainEvent.RequestId.Value;
            StageId = domainEvent.StageId.Value;
            ApproverId = domainEvent.ApproverId.Value;
        }
    }
}
