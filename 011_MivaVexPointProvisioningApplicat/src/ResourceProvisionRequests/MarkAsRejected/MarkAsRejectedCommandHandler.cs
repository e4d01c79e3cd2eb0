/*
 * Rejects one provision request. It loads the request by id, calls MarkAsRejected on the domain
 * object, and passes the object back to the repository.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.MarkAsRejected
{
    internal class MarkAsRejectedCommandHandler : ICommandHandler<MarkAsRejectedCommand>
    {
        private readonly IResourceProvisionRequestRepository _resourceProvisionRequestRepository;

        public MarkAsRejectedCommandHandler(IResourceProvisionRequestRepository resourceProvisionRequestRepository)
        {
            _resourceProvisionRequestRepository = resourceProvisionRequestRepository;
        }

        public async Task<Unit> Handle(MarkAsRejectedCommand request, CancellationToken cancellationToken)
        {
            // ResourceProvisionRequestId.Of wraps the command's int id in the domain id type that
            // the repository lookup takes.
            var resourceRequest = await _resourceProvisionRequestRepository.GetProvisionRequestById(
                ResourceProvisionRequestId.Of(request.RequestId));
            
            resourceRequest.MarkAsRejected();
            
            // This runs only if MarkAsRejected did not throw, so the repository receives the
            // rejected state.
            _resourceProvisionRequestRepository.UpdateProvisionRequest(resourceRequest);
            return Unit.Value;
        }
    }
}
