/*
 * Loads one approval policy by id through the repository and maps it to ApprovalPolicyDetailsDto.
 * Each stage definition is copied into an ApprovalStageDefinitionDto, and each of the stage's
 * approvers becomes an ApproverRequirementDto built from the domain requirement.
 */
using MediatR;
using MivaVex.Point.Application.SeedWork.Exceptions;
using MivaVex.Point.Application.SeedWork.Queries;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.Point.Approvals.Application.ApprovalPolicies.GetApprovalPolicyDetails;

namespace MivaVex.Point.Approvals.Application.ApprovalPolicies.GetApprovalPolicyDetails
{
    internal class GetApprovalPolicyDetailsHandler : IQueryHandler<GetApprovalPolicyDetailsQuery, ApprovalPolicyDetailsDto>
    {
        private readonly IApprovalPolicyRepository _repository;

        public GetApprovalPolicyDetailsHandler(IApprovalPolicyRepository repository)
        {
            _repository = repository;
        }

        public async Task<ApprovalPolicyDetailsDto> Handle(GetApprovalPolicyDetailsQuery request, CancellationToken cancellationToken)
        {
            var policy = await _repository.GetById(ApprovalPolicyId.Of(request.PolicyId));
            // A missing policy becomes a ResourceMissingException naming ApprovalPolicy and the
            // requested id, instead of a null result for the caller.
            if (policy is null)
            {
                throw new ResourceMissingException(nameof(ApprovalPolicy), request.PolicyId);
            }

            // AppliesTo is not filled here, so it keeps its default of null. Both stage lists are
            // materialised with ToList, so the DTO holds no deferred query over the domain policy.
            return new ApprovalPolicyDetailsDto
            {
                PolicyId = policy.Id.Value,
                TenantId = policy.TenantId.Value,
                Name = policy.Name,
                Description = policy.Description,
                StageDefinitions = policy.StageDefinitions.Select(x => new ApprovalStageDefinitionDto
                    {
                        Description = x.Description,
                        Name = x.Name,
                        Id = x.Id.Value,
                        ApproverRequirements = x.Approvers.Select(r => new ApproverRequirementDto(r)).ToList()
                    }
                ).ToList()
            };
        }
    }
}
