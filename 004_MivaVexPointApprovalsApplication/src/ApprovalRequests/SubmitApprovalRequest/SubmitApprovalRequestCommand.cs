/*
 * Creates a new approval request under an existing policy and returns its numeric id. The handler
 * loads the policy and builds an ApprovableItem from the type, identifier and name. It creates the
 * ApprovalRequest with an id from IApprovalRequestIdentityService and the policy's tenant. It then
 * starts the approval process with the policy and the approver resolver, and adds the request to
 * the repository. The validator requires non-zero policy and requester ids and a non-empty item
 * type and identifier.
 */
using System.Threading;
using System.Threading.Tasks;
using FluentValidation;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Application.SeedWork.Exceptions;
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MediatR;

namespace MivaVex.Point.Approvals.Application.ApprovalRequests.SubmitApprovalRequest
{
    /// <summary>
    /// The int type argument is the command's result, namely the id of the created request.
    /// </summary>
    public class SubmitApprovalRequestCommand : CommandBase<int>, IApprovalsCommand<int>
    {
        public int PolicyId { get; }
        public int RequesterId { get; }

        public string ApprovableItemType { get; }
        /// <summary>
        /// Typed as object so callers can pass any kind of identifier; it reaches
        /// ApprovableItemId.Of as is.
        /// </summary>
        public object ApprovableItemIdentifier { get; }
        public string ApprovableItemName { get; }

        public SubmitApprovalRequestCommand(int policyId, int requesterId, string approvableItemType, object approvableItemIdentifier, string approvableItemName)
        {
            PolicyId = policyId;
            RequesterId = requesterId;
            ApprovableItemType = approvableItemType;
            ApprovableItemIdentifier = approvableItemIdentifier;
            ApprovableItemName = approvableItemName;
        }
    }

    internal class SubmitApprovalRequestCommandHandler : ICommandHandler<SubmitApprovalRequestCommand, int>
    {
        private readonly IApprovalRequestRepository _approvalRequestRepository;
        private readonly IApprovalPolicyRepository _approvalPolicyRepository;
        private readonly IApprovalRequestIdentityService _approvalRequestIdentityService;
        private readonly IApproverResolutionService _approverResolutionService;

        public SubmitApprovalRequestCommandHandler(
            IApprovalRequestRepository approvalRequestRepository,
            IApprovalPolicyRepository approvalPolicyRepository,
            IApprovalRequestIdentityService approvalRequestIdentityService,
            IApproverResolutionService approverResolutionService)
        {
            _approvalRequestRepository = approvalRequestRepository;
            _approvalPolicyRepository = approvalPolicyRepository;
            _approvalRequestIdentityService = approvalRequestIdentityService;
            _approverResolutionService = approverResolutionService;
        }

        public async Task<int> Handle(SubmitApprovalRequestCommand request, CancellationToken cancellationToken)
        {
            // The policy must be loaded first because it supplies the tenant for the new request
            // and is handed to StartApprovalProcess.
            var policy = await _approvalPolicyRepository.GetById(ApprovalPolicyId.Of(request.PolicyId));
            if (policy == null)
            {
                throw new ResourceMissingException(nameof(ApprovalPolicy), request.PolicyId);
            }

            // The three item values are wrapped into domain types here, so any rule those Of
            // factories enforce applies before a request is created.
            var approvableItem = new ApprovableItem(
                ApprovableItemType.Of(request.ApprovableItemType),
                ApprovableItemId.Of(request.ApprovableItemIdentifier),
                request.ApprovableItemName);

            // Start an Approval Request
            var approvalRequest =
                new ApprovalRequest(_approvalRequestIdentityService.NexRequestId(), policy.TenantId, RequesterId.Of(request.RequesterId), approvableItem);

            // The process is started before Add, so the aggregate reaches the repository already
            // started; if StartApprovalProcess throws, nothing is added.
            approvalRequest.StartApprovalProcess(policy, _approverResolutionService);
            _approvalRequestRepository.Add(approvalRequest);

            // The id returned here is the one drawn from the identity service when the request was
            // constructed.
            return approvalRequest.Id.Value;
        }
    }

    internal class SubmitApprovalRequestCommandValidator : AbstractValidator<SubmitApprovalRequestCommand>
    {
        public SubmitApprovalRequestCommandValidator()
        {
            RuleFor(x => x.PolicyId).NotEqual(default(int)).WithMessage("Must provide a policy id");
            RuleFor(x => x.RequesterId).NotEqual(default(int)).WithMessage("Must provide a requester id");
            RuleFor(x => x.ApprovableItemType).NotEmpty().WithMessage("Must provide the type of the item that needs approval.");
            // ApprovableItemName has no rule, so a null name passes; NotEmpty refuses a null
            // identifier and a null or blank item type.
            RuleFor(x => x.ApprovableItemIdentifier).NotEmpty().WithMessage("Must provide the identifier of the item to be approved.");
        }
    }
}
