/*
 * Cancels one provision request in three steps. It loads the request from the repository by id,
 * lets the domain object apply the cancellation, and then hands the changed object back to the
 * repository.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.CancelProvisionRequest
{
    internal class CancelProvisionRequestCommandHandler : ICommandHandler<CancelProvisionRequestCommand>
    {
        private readonly IResourceProvisionRequestRepository _resourceProvisionRequestRepository;

        public CancelProvisionRequestCommandHandler(IResourceProvisionRequestRepository resourceProvisionRequestRepository)
        {
            _resourceProvisionRequestRepository = resourceProvisionRequestRepository;
        }

        public async Task<Unit> Handle(CancelProvisionRequestCommand request, CancellationToken cancellationToken)
        {
            // ResourceProvisionRequestId.Of wraps the plain int from the command in the domain id
            // type that the repository lookup takes.
            var provisionRequest = await _resourceProvisionRequestRepository.GetProvisionRequestById(
                ResourceProvisionRequestId.Of(request.RequestId));

            provisionRequest.Cancel();
            
            // This call must come after Cancel so that the repository receives the changed state.
            // The handler then returns Unit.Value because the command has no result.
            _resourceProvisionRequestRepository.UpdateProvisionRequest(provisionRequest);

            return Unit.Value;
        }
    }
}
