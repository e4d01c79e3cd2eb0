/*
 * Runs the steps every provision request shares, whatever its resource type, and leaves the
 * type-specific parts to subclasses. Handle loads the template and checks it, then asks the
 * subclass to build the provision object. It stores a new ResourceProvisionRequest, starts its
 * approval process and saves it again. Subclasses supply ProvisionType and
 * GenerateProvisionObject.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Provisioning.Application.Configuration;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates;
using ResourceTemplateDomain = MivaVex.Point.Provisioning.Domain.ResourceTemplates;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.SubmitResourceProvisionRequest
{
    internal abstract class SubmitResourceProvisionRequestCommandHandler<TCommand> : ICommandHandler<TCommand, int>
        where TCommand : SubmitResourceProvisionRequestCommand
    {
        private readonly IResourceTemplateRepository _resourceProvisionTemplateRepository;
        private readonly IResourceProvisionRequestRepository _resourceProvisionRequestRepository;

        protected SubmitResourceProvisionRequestCommandHandler(IResourceProvisionRequestRepository resourceProvisionRequestRepository, IResourceTemplateRepository resourceTemplateRepository)
        {
            _resourceProvisionRequestRepository = resourceProvisionRequestRepository;
            _resourceProvisionTemplateRepository = resourceTemplateRepository;
        }

        /// <summary>
        /// Returns the new request's id. Validation comes first, so no id is allocated for a
        /// rejected command.
        /// </summary>
        public async Task<int> Handle(TCommand request, CancellationToken cancellationToken)
        {
            var template = await _resourceProvisionTemplateRepository.GetById(ResourceTemplateId.Of(request.TemplateId));
            // Any one of three faults gives the same ArgumentException: no template with that id,
            // a template owned by another tenant, or a template for a different resource type than
            // this handler's ProvisionType.
            if (template==null || template.TenantId.Value != request.TenantId || template.ResourceType != ProvisionType)
                throw new ArgumentException("Invalid template");

            var provisionObject = await GenerateProvisionObject(request, template);
            var requestId = _resourceProvisionRequestRepository.GenerateNewProvisionRequestId();
            var provisionRequest = new ResourceProvisionRequest(requestId, request.TenantId, request.RequesterId, request.TemplateId, ProvisionType, provisionObject);
            
            // The request is added before approval starts and updated afterwards. The update is
            // what stores the state that StartApprovalProcess changed.
            _resourceProvisionRequestRepository.AddProvisionRequest(provisionRequest);

            // The approval process takes its policy from the template, not from the command.
            provisionRequest.StartApprovalProcess(template.ApprovalPolicyId.Value);

            _resourceProvisionRequestRepository.UpdateProvisionRequest(provisionRequest);
            return requestId.Value;
        }

        /// <summary>
        /// Builds the type-specific payload from the command and the template that has already been
        /// checked.
        /// </summary>
        public abstract Task<ProvisionObjectBase> GenerateProvisionObject(TCommand command, ResourceTemplateDomain.ResourceTemplate template);

        public abstract ResourceProvisionTypeEnum ProvisionType { get;  }
    }
}
