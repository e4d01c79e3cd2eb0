/*
 * Approves one provision request. It loads the request by id, calls MarkAsApproved on the domain
 * object, and passes the object back to the repository.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.MarkAsApproved
{
    internal class MarkAsApprovedCommandHandler : ICommandHandler<MarkAsApprovedCommand>
    {
        private readonly IResourceProvisionRequestRepository _resourceProvisionRequestRepository;

        public MarkAsApprovedCommandHandler(IResourceProvisionRequestRepository resourceProvisionRequestRepository)
        {
            _resourceProvisionRequestRepository = resourceProvisionRequestRepository;
        }

        public async Task<Unit> Handle(MarkAsApprovedCommand request, CancellationToken cancellationToken)
        {
            var provisionRequest = await _resourceProvisionRequestRepository.GetProvisionRequestById(
                ResourceProvisionRequestId.Of(request.RequestId));

            // The approval rules live in the domain object. Any exception thrown here stops the
            // handler before the repository update.
            provisionRequest.MarkAsApproved();
            
            // This must follow MarkAsApproved so that the repository receives the approved state.
            _resourceProvisionRequestRepository.UpdateProvisionRequest(provisionRequest);

            return Unit.Value;
        }
    }
}
