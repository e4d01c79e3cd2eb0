/*
 * Reacts to a granted approval by sending a MarkAsApprovedCommand for the matching provision
 * request to the provisioning module. Events whose item type differs from the provision-resource
 * type are skipped with a completed task.
 */
using System;
using System.Threading.Tasks;
using MivaVex.Point.Provisioning.Application.Configuration;
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.MarkAsApproved;
using MivaVex.Point.Provisioning.Domain.ValueObjects;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;

namespace MivaVex.Point.Provisioning.Infrastructure.ResourceProvisionRequests.ApprovalRequestApproved
{
    public class ApprovalRequestApprovedIntegrationEventHandler : IIntegrationEventHandler<ApprovalRequestApprovedIntegrationEvent>
    {
        private readonly IProvisioningModule _module;

        public ApprovalRequestApprovedIntegrationEventHandler(IProvisioningModule module)
        {
            _module = module;
        }
        
        public Task Handle(ApprovalRequestApprovedIntegrationEvent @event)
        {
            if (@event.ApprovableItemType != ProvisionResourceApprovableItemType.Value.Type)
            {
                // this event is intended for a different module
                return Task.CompletedTask;
            }
            
            // ItemIdentifier is an untyped object, so Convert.ToInt32 accepts whichever numeric or
            // string form deserialization produced; for example, a long 42 or the string "42" both
            // become 42. A non-numeric value throws here, before any command is sent.
            var provisionRequestId = Convert.ToInt32(@event.ItemIdentifier);
            return _module.ExecuteCommand(new MarkAsApprovedCommand(provisionRequestId));
        }
    }
}
