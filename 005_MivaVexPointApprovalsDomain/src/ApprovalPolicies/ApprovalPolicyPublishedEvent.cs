/*
 * Domain event added by ApprovalPolicy.Publish, carrying a reference to the published policy
 * itself.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.ApprovalPolicies
{
    public class ApprovalPolicyPublishedEvent : DomainEvent
    {
        public ApprovalPolicy Policy { get; }

        public ApprovalPolicyPublishedEvent(ApprovalPolicy policy)
        {
            Policy = policy;
        }
    }
}
