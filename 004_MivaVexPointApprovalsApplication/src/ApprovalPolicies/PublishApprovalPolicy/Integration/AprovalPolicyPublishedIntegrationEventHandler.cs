/*
 * Subscribes to the published-policy integration event but does no work with it, finishing at once
 * with a completed task.
 */
using System.Threading.Tasks;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;

namespace MivaVex.Point.Approvals.Application.ApprovalPolicies.PublishApprovalPolicy.Integration
{
    internal class AprovalPolicyPublishedIntegrationEventHandler : IIntegrationEventHandler<ApprovalPolicyPublishedIntegrationEvent>
    {
        public Task Handle(ApprovalPolicyPublishedIntegrationEvent @event)
        {
            return Task.CompletedTask;
        }
    }
}
