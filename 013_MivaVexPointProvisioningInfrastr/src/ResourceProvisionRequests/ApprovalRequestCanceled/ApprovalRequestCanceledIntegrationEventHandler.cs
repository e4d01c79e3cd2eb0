/*
 * Reacts to a canceled approval by sending a CancelProvisionRequestCommand for the matching
 * provision request to the provisioning module. Events whose item type is not the
 * provision-resource type are skipped and complete at once.
 */
using System;
using System.Threading.Tasks;
using MivaVex.Point.Provisioning.Application.Configuration;
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.CancelProvisionRequest;
using MivaVex.Point.Provisioning.Domain.ValueObjects;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;

namespace MivaVex.Point.Provisioning.Infrastructure.ResourceProvisionRequests.ApprovalRequestCanceled
{
    internal class ApprovalRequestCanceledIntegrationEventHandler : IIntegrationEventHandler<ApprovalRequestCanceledIntegrationEvent>
    {
        private readonly IProvisioningModule _module;

        public ApprovalRequestCanceledIntegrationEventHandler(IProvisioningModule module)
        {
            _module = module;
        }
        
        public Task Handle(ApprovalRequestCanceledIntegrationEvent @event)
        {
            if (@event.ApprovableItemType != ProvisionResourceApprovableItemType.Value.Type)
            {
                // this event is intended for a different module
                return Task.CompletedTask;
            }
            
            // Convert.ToInt32 copes with the identifier arriving as a long or a numeric string
            // after deserialization. A value that cannot be converted throws here, so no command
            // is sent.
            var provisionRequestId = Convert.ToInt32(@event.ItemIdentifier);
            return _module.ExecuteCommand(new CancelProvisionRequestCommand(provisionRequestId));
        }
    }
}
