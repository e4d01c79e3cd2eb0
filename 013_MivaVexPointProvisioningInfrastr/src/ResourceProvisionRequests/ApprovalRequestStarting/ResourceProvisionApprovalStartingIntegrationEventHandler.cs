/*
 * Turns the approval-starting event into a SubmitApprovalRequestCommand on the approvals module.
 * The command is tagged with the provision-resource item type and uses the provision request id as
 * the item identifier. The approved, rejected and canceled handlers in this module filter on that
 * same type string.
 */
using System.Threading.Tasks;
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.Point.Approvals.Application.ApprovalRequests.SubmitApprovalRequest;
using MivaVex.Point.Provisioning.Domain.ValueObjects;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;
using MivaVex.SecurityManager.ServiceBus;

namespace MivaVex.Point.Provisioning.Infrastructure.ResourceProvisionRequests.ApprovalRequestStarting
{
    internal class ResourceProvisionApprovalStartingIntegrationEventHandler: IIntegrationEventHandler<ResourceProvisionApprovalStartingIntegrationEvent> 
    {
        private readonly IApprovalsModule _module;

        public ResourceProvisionApprovalStartingIntegrationEventHandler(IApprovalsModule module)
        {
            _module = module;
        }
        
        public Task Handle(ResourceProvisionApprovalStartingIntegrationEvent @event)
        {
            return _module.ExecuteCommand(new SubmitApprovalRequestCommand(@event.PolicyId, @event.RequesterId, ProvisionResourceApprovableItemType.Value.Type, @event.RequestId, @event.ApprovableItemName));
        }
    }
}
