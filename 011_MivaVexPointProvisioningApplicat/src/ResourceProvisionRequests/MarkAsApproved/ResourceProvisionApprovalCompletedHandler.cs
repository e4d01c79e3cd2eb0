/*
 * Reacts to ResourceProvisionApprovalCompletedEvent by loading the request the event names. It
 * then calls StartProvisioning on that request and passes it back to the repository.
 */
using System.Threading;
using System.Threading.Tasks;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests.Events;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.MarkAsApproved
{
    public class ResourceProvisionApprovalCompletedHandler 
        : IDomainEventHandler<ResourceProvisionApprovalCompletedEvent>
    {
        private readonly IResourceProvisionRequestRepository _provisionRequestRepository;

        public ResourceProvisionApprovalCompletedHandler(IResourceProvisionRequestRepository provisionRequestRepository)
        {
            _provisionRequestRepository = provisionRequestRepository;
        }

        public async Task Handle(ResourceProvisionApprovalCompletedEvent notification, CancellationToken cancellationToken)
        {
            // The event's RequestId goes straight to GetProvisionRequestById, without the Of
            // conversion that the command handlers apply to plain ints.
            var provisionRequest =
                await _provisionRequestRepository.GetProvisionRequestById(
                    notification.RequestId);

            provisionRequest.StartProvisioning();
            
            // This is called after StartProvisioning so that the repository receives the started
            // state. The handler returns no result.
            _provisionRequestRepository.UpdateProvisionRequest(provisionRequest);
        }
        
    }
}
