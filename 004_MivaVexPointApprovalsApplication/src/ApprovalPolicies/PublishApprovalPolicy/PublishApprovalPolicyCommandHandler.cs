/*
 * Creates or revises an approval policy from one publish command and returns its id. Without a
 * PolicyId, a version-1 policy is built with an id from the identity service. Otherwise the stored
 * policy must exist under the same tenant; it then gets a new draft version and a new name and
 * description. Stages, approver requirements and item types are then made to match the request,
 * the policy is published, and the repository gets Add or Update.
 */
using MediatR;
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies.ApproverRequirements;
using MivaVex.Point.Application.SeedWork.Exceptions;
using MivaVex.Point.Approvals.Domain.Tenants;
using MivaVex.Point.Domain.SeedWork;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.Point.Approvals.Application.ApprovalPolicies.PublishApprovalPolicy
{
    internal class PublishApprovalPolicyCommandHandler : ICommandHandler<PublishApprovalPolicyCommand, int>
    {
        private readonly IApprovalPolicyRepository _approvalPolicyRepository;
        private readonly IApprovalPolicyIdentityService _approvalPolicyIdentityService;
        private readonly IApproverRequirementFactory _approverRequirementFactory;

        public PublishApprovalPolicyCommandHandler(
            IApprovalPolicyRepository approvalPolicyRepository,
            IApprovalPolicyIdentityService approvalPolicyIdentityService, 
            IApproverRequirementFactory approverRequirementFactory)
        {
            _approvalPolicyRepository = approvalPolicyRepository;
            _approvalPolicyIdentityService = approvalPolicyIdentityService;
            _approverRequirementFactory = approverRequirementFactory;
        }

        public async Task<int> Handle(PublishApprovalPolicyCommand request, CancellationToken cancellationToken)
        {
            // Only a null PolicyId leads to creation; any given id must match a stored policy of
            // this tenant, or the command fails.
            bool isNewPolicy = request.PolicyId is null;
            // Fetch approval policy
            ApprovalPolicy approvalPolicy;
            if (!isNewPolicy)
            {
                // In this branch PolicyId has a value, so the ?? default fallback to 0 is not
                // reached.
                approvalPolicy = await _approvalPolicyRepository.GetById(ApprovalPolicyId.Of(request.PolicyId ?? default));
                // A policy of another tenant is treated as missing.
                if (approvalPolicy == null || approvalPolicy.TenantId.Value != request.TenantId)
                {
                    throw new ResourceMissingException(nameof(ApprovalPolicy), request.PolicyId ?? default);
                }

                // The new draft version is opened first, before Describe and every stage and item
                // type change below.
                approvalPolicy.DraftNewVersion();

                // Update the policy's modifiable fields
                approvalPolicy.Describe(request.Name, request.Description);
            }
            else
            {
                approvalPolicy = new ApprovalPolicy(_approvalPolicyIdentityService.NextPolicyId(),
                    TenantId.Of(request.TenantId),
                    1, // This will be the first version of the policy.
                    request.Name,
                    request.Description);
            }

            // Remove the approval policy definitions that doesnt exist on the request
            List<IApprovalStageDefinition> stagesToRemove = approvalPolicy.StageDefinitions
                .Where(x => request.StageDefinitions.All(sd => sd.Id != x.Id.Value)).ToList();
            // Example: stored stages 4, 5 and 6 with request stages of ids 5 and null remove 4 and
            // 6, redefine 5 and add one new stage. The list was copied with ToList, so RemoveStage
            // cannot change the sequence this loop walks.
            foreach (IApprovalStageDefinition stage in stagesToRemove)
            {
                approvalPolicy.RemoveStage(stage.Id);
            }
            
            // set or redefined the approval policy definitions that exists on the request
            foreach (ApprovalStageDefinitionDto definitionDto in request.StageDefinitions)
            {
                // build approver requirement
                IEnumerable<ApproverRequirement> approverRequirements = definitionDto.ApproverRequirements.Select(x =>
                    _approverRequirementFactory.Create(Enumeration.FromValue<ApproverRequirementType>(x.Type), 
                        x.Params.Select(param => new ApproverRequirementParam(param.Key, param.Value)).ToArray()));
                
                // approverRequirements is a deferred Select, so the factory and
                // Enumeration.FromValue run only when the policy enumerates it. A DTO without an
                // Id becomes a new stage, with the identity service passed along.
                if (definitionDto.Id is null)
                {
                    approvalPolicy.DefineNewStage(_approvalPolicyIdentityService, definitionDto.Name, 
                        definitionDto.Description, approverRequirements);
                }
                else
                {
                    // Ids the policy already had survive the removal step; an Id it never had is
                    // left to RedefineStage to handle.
                    approvalPolicy.RedefineStage(ApprovalStageDefinitionId.Of(definitionDto.Id ?? default), 
                        definitionDto.Name,
                        definitionDto.Description,
                        approverRequirements);
                }
            }
            
            // Clear the applied item types and set any new ones
            approvalPolicy.ClearAppliedItemTypes();
            // Clearing first means the policy ends up with only this request's item types; an
            // empty AppliesTo leaves none.
            foreach (string appliesTo in request.AppliesTo)
            {
                approvalPolicy.ApplyToType(ApprovableItemType.Of(appliesTo));
            }

            // Publish it
            approvalPolicy.Publish(applyToInProgressProcesses: false);

            // Publishing happens before saving, with applyToInProgressProcesses set to false; the
            // same isNewPolicy flag then chooses between Add and Update.
            if (isNewPolicy)
            {
                _approvalPolicyRepository.Add(approvalPolicy);
            }
            else
            {
                _approvalPolicyRepository.Update(approvalPolicy);
            }
            
            // For an update this equals request.PolicyId; for a new policy it is the id that came
            // from NextPolicyId.
            return approvalPolicy.Id.Value;
        }
    }
}
