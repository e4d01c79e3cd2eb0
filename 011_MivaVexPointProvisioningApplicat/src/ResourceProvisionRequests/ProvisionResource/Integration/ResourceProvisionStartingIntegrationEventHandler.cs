/*
 * Handles a ResourceProvisionStartingIntegrationEvent by sending a ProvisionResourceCommand for
 * its request id through IProvisioningModule. Provisioning therefore runs as a module command.
 */
using System.Threading.Tasks;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;
using MivaVex.Point.Provisioning.Application.Configuration;
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.ProvisionResource;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.ProvisionResource.Integration
{
    public class ResourceProvisionStartingIntegrationEventHandler 
        : IIntegrationEventHandler<ResourceProvisionStartingIntegrationEvent>
    {
        private readonly IProvisioningModule _module;

        public ResourceProvisionStartingIntegrationEventHandler(IProvisioningModule module)
        {
            _module = module;
        }

        public Task Handle(ResourceProvisionStartingIntegrationEvent @event)
        {
            // The module's task is returned without being awaited, so the handler completes, or
            // fails, when the command does.
            return _module.ExecuteCommand(new ProvisionResourceCommand(@event.RequestId));
        }
    }
}
