/*
 * Turns a stored approval policy's details back into the publish-request shape that a client edits
 * and resubmits, which is the reverse of what the request-to-command adapter does. ToResponse
 * walks the stages in order and awaits the requirement mapping for each one before moving on, then
 * copies the policy name and description; AppliesTo is left unset. The requirement mapping
 * collapses each stage's list of requirement records into one requirement object. Where principals
 * are needed, it looks them up through the principal service for the tenant on the policy details
 * and converts them with AutoMapper.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using MivaVex.Point.Approvals.Application.ApprovalPolicies;
using MivaVex.Point.Approvals.Application.ApprovalPolicies.GetApprovalPolicyDetails;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MivaVex.Point.Domain.SeedWork;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Services.Contracts;
using AutoMapper;

namespace MivaVex.SecurityManager.Application.Approvals.ApprovalPolicies
{
    public class GetApprovalPolicyDetailsResponseAdapter
    {
        private readonly ApprovalPolicyDetailsDto _policyDetails;
        private readonly IPrincipalService _principalService;
        private readonly IMapper _mapper;


        public GetApprovalPolicyDetailsResponseAdapter(ApprovalPolicyDetailsDto policyDetails, IPrincipalService principalService, IMapper mapper)
        {
            _policyDetails = policyDetails;
            _principalService = principalService;
            _mapper = mapper;
        }

        public async Task<PublishApprovalPolicyRequest> ToResponse()
        {
            var stageDefinitions = new List<PublishApprovalPolicyStageDto>();

            // Stages are handled one after another, so one stage's principal lookup finishes
            // before the next starts, and the output keeps the input stage order.
            foreach (var stage in _policyDetails.StageDefinitions)
            {
                var requirements = await mapApproverRequirements(stage.ApproverRequirements);

                stageDefinitions.Add(new PublishApprovalPolicyStageDto()
                {
                    Id = stage.Id,
                    Name = stage.Name,
                    Description = stage.Description,
                    ApproverRequirements = requirements
                });
            }

            
            return new PublishApprovalPolicyRequest()
            {
                Name = _policyDetails.Name,
                Description = _policyDetails.Description,
                StageDefinitions = stageDefinitions.ToList()
            };
        }

        /// <summary>
        /// Several stored records become one DTO. For example, a stage with two Specific records,
        /// each holding an ApproverId, yields a single Specific requirement that lists both users.
        /// In every other case only the first record's type is reported, and no user lists are
        /// filled in.
        /// </summary>
        private async Task<PublishApprovalPolicyApproverRequirementDto> mapApproverRequirements(List<ApproverRequirementDto> approverRequirements){

            // Type values that trigger a principal lookup; this list holds only Specific.
            var specificTypes = new List<int> {
                (int) PublishApprovalPolicyApproverTypeEnum.Specific
            };

            // This is true if any record is Specific, not just the first one, so a mixed list is
            // reported as Specific.
            var hasSpecificRequirement = approverRequirements.Select(r=>r.Type).Any(t=> specificTypes.Contains(t));
            if(hasSpecificRequirement){
                var usersList = await getPrincipalsFromApproverRequirements(approverRequirements, "ApproverId");

                return new PublishApprovalPolicyApproverRequirementDto(){
                    Type = PublishApprovalPolicyApproverTypeEnum.Specific,
                    SpecificUsers = _mapper.Map<List<PeoplePickerPrincipalDTO>>(usersList)
                };
            }
            
            return new PublishApprovalPolicyApproverRequirementDto(){
                Type = (PublishApprovalPolicyApproverTypeEnum) approverRequirements.FirstOrDefault().Type
            };
        }

        /// <summary>
        /// Collects approver ids from each requirement's Params entry under the given key. Records
        /// are skipped where the key is missing or its value is not an ApproverId. The remaining
        /// ids are fetched for the policy's tenant in a single call, and the id list is passed to
        /// the service even when it is empty.
        /// </summary>
        private Task<List<MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalInfo>> getPrincipalsFromApproverRequirements(List<ApproverRequirementDto> approverRequirements, string key)
        {
            var approverIds = new List<int>();
            foreach (var requirement in approverRequirements)
            {
                if (requirement.Params.TryGetValue(key, out var spRequirement) &&
                    spRequirement is ApproverId approverId)
                {
                    approverIds.Add(approverId.Value);
                }
            }

            return _principalService.GetAllPrincipals(_policyDetails.TenantId, approverIds);
        }
    }

    /// <summary>
    /// Publish request shape, marked for TypeScript generation so that client and server share it;
    /// Description is flagged as nullable in the generated type.
    /// </summary>
    [TypeScript]
    public class PublishApprovalPolicyRequest
    {
        public string Name { get; set; }

        [TypeScriptIsNullable]
        public string Description { get; set; }

        public List<PublishApprovalPolicyStageDto> StageDefinitions { get; set; }

        /// <summary>
        /// ToResponse above does not fill AppliesTo, and the command adapter does not read it,
        /// because it always sends an empty list.
        /// </summary>
        public List<string> AppliesTo { get; set; }
    }

    [TypeScript]
    public class PublishApprovalPolicyStageDto
    {
        [TypeScriptIsNullable]
        public int? Id { get; set; }

        public string Name { get; set; }

        [TypeScriptIsNullable]
        public string Description { get; set; }

        public PublishApprovalPolicyApproverRequirementDto ApproverRequirements { get; set; }
    }

    /// <summary>
    /// Which user list matters depends on Type: the command adapter reads SpecificUsers for
    /// Specific and NoManagerFallbackUsers for Manager.
    /// </summary>
    [TypeScript]
    public class PublishApprovalPolicyApproverRequirementDto
    {
        public PublishApprovalPolicyApproverTypeEnum Type { get; set; }

        [TypeScriptIsNullable]
        public List<PeoplePickerPrincipalDTO> SpecificUsers { get; set; }

        [TypeScriptIsNullable]
        public List<PeoplePickerPrincipalDTO> NoManagerFallbackUsers { get; set; }
    }
}
