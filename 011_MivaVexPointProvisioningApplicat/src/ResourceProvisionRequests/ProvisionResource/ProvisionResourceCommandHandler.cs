/*
 * Provisions one request. It loads the request, asks IResourceProvisionService to create the
 * resource, and records either success with the returned resource id or failure with the exception
 * message. The request is passed back to the repository in both cases.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.ProvisionResource
{
    internal class ProvisionResourceCommandHandler : ICommandHandler<ProvisionResourceCommand>
    {
        private readonly IResourceProvisionService _resourceProvisionService;
        private readonly IResourceProvisionRequestRepository _resourceProvisionRequestRepository;

        public ProvisionResourceCommandHandler(IResourceProvisionService resourceProvisionService, 
            IResourceProvisionRequestRepository resourceProvisionRequestRepository)
        {
            _resourceProvisionService = resourceProvisionService;
            _resourceProvisionRequestRepository = resourceProvisionRequestRepository;
        }

        /// <summary>
        /// Explicit interface implementation, so Handle can be called only through IRequestHandler.
        /// </summary>
        async Task<Unit> IRequestHandler<ProvisionResourceCommand, Unit>.Handle(ProvisionResourceCommand request, CancellationToken cancellationToken)
        {
            var provisionRequest =
                await _resourceProvisionRequestRepository.GetProvisionRequestById(
                    ResourceProvisionRequestId.Of(request.RequestId));
            
            // The load above is outside the try block, so a failure to find or load the request
            // propagates to the caller instead of being recorded.
            try
            {
                var resourceId = await _resourceProvisionService.ProvisionResource(provisionRequest);
                
                provisionRequest.FinishProvisioning(resourceId);

            }
            catch (Exception e)
            {
                // Any exception from the service call or from FinishProvisioning marks the request
                // as failed with its message and is not rethrown.
                provisionRequest.FailedRequest(e.Message);
            }
            
            // This runs on both the success path and the failure path, so the repository always
            // receives the outcome.
            _resourceProvisionRequestRepository.UpdateProvisionRequest(provisionRequest);

            return Unit.Value;
        }
    }
}
