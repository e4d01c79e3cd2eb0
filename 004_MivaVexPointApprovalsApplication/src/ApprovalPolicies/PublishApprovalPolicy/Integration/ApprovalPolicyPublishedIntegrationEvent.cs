/*
 * Carries only the integer id of a published approval policy, taken from an
 * ApprovalPolicyPublishedEvent, as an integration event.
 */
using Newtonsoft.Json;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies;

namespace MivaVex.Point.Approvals.Application.ApprovalPolicies.PublishApprovalPolicy.Integration
{
    /// <summary>
    /// Integration event for external systems
    /// </summary>
    internal class ApprovalPolicyPublishedIntegrationEvent : IntegrationEvent<ApprovalPolicyPublishedEvent>
    {
        public int ApprovalPolicyId { get; }

        /// <summary>
        /// Newtonsoft.Json calls this constructor when reading the event back, filling the
        /// read-only id from the matching JSON property.
        /// </summary>
        [JsonConstructor]
        public ApprovalPolicyPublishedIntegrationEvent(int approvalPolicyId)
        {
            ApprovalPolicyId = approvalPolicyId;
        }

        public ApprovalPolicyPublishedIntegrationEvent(ApprovalPolicyPublishedEvent domainEvent) : base(domainEvent)
        {
            ApprovalPolicyId = domainEvent.Policy.Id.Value;
        }
    }
}
