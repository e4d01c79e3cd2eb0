/*
 * Converts a client publish request into the approvals module's publish command for one tenant.
 * ToCommand maps each stage in order and awaits the requirement mapping for each one. That mapping
 * expands a stage's single requirement object into one or more requirement records. Principals
 * picked on the client are first ensured through the principal service so that their principal ids
 * can be stored. The command always carries an empty AppliesTo list, along with the given policy
 * id, which may be null.
 */
using System;
using System.Threading.Tasks;
using MivaVex.Point.Approvals.Application.ApprovalPolicies;
using System.Collections.Generic;
using System.Linq;
using PublishPolicyCommand = MivaVex.Point.Approvals.Application.ApprovalPolicies.PublishApprovalPolicy.PublishApprovalPolicyCommand;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.SPO.Authentication;

namespace MivaVex.SecurityManager.Application.Approvals.ApprovalPolicies
{
    internal class PublishApprovalPolicyRequestToCommandAdapter
    {
        private readonly PublishApprovalPolicyRequest _request;

        public PublishApprovalPolicyRequestToCommandAdapter(PublishApprovalPolicyRequest request)
        {
            _request = request;
        }

        public async Task<PublishPolicyCommand> ToCommand(IPrincipalService principalService, int tenantId, int? policyId)
        {
            var stageDefinitions = new List<ApprovalStageDefinitionDto>();

            foreach (var stage in _request.StageDefinitions)
            {
                var approverRequirements = await mapApproverRequirement(stage.ApproverRequirements, tenantId, principalService);

                stageDefinitions.Add(new ApprovalStageDefinitionDto()
                {
                    Id = stage.Id != 0 ? stage.Id : null,
                    Name = stage.Name,
                    Description = stage.Description,
                    ApproverRequirements = approverRequirements,
                });
            }
            
            return new PublishPolicyCommand(
                tenantId: tenantId,
                policyId: policyId,
                name: _request.Name,
                description: _request.Description,
                stageDefinitions: stageDefinitions,
                appliesTo: new List<string>()
            );
        }

        /// <summary>
        /// Specific and Manager requirements fan out into one record per ensured principal, with
        /// the id stored under ApproverId or FallbackApproverId respectively. For example, three
        /// specific users become three Specific records. Every other type becomes a single record
        /// with no Params.
        /// </summary>
        private async Task<List<ApproverRequirementDto>> mapApproverRequirement(PublishApprovalPolicyApproverRequirementDto requirement, int tenantId, IPrincipalService principalService){
            if (requirement.Type == PublishApprovalPolicyApproverTypeEnum.Specific)
            {
                // The output depends on the ensured principals returned, not on the submitted
                // users, so if none come back the stage gets an empty requirement list.
                var specificRequirements = await principalService.EnsurePeoplePickerPrincipals(
                    tenantId,
                    requirement.SpecificUsers);

                return specificRequirements.EnsuredPrincipals
                    .Select(x => new ApproverRequirementDto()
                    {
                        Type = (int) requirement.Type,
                        Params = new Dictionary<string, object>()
                        {
                            {"ApproverId", x.PrincipalID}
                        }
                    }).ToList();
            }

            if(requirement.Type == PublishApprovalPolicyApproverTypeEnum.Manager)
            {
                var fallbackRequirements = await principalService.EnsurePeoplePickerPrincipals(
                    tenantId,
                    requirement.NoManagerFallbackUsers);

                return fallbackRequirements.EnsuredPrincipals
                    .Select(x => new ApproverRequirementDto()
                    {
                        Type = (int) requirement.Type,
                        Params = new Dictionary<string, object>()
                        {
                            {"FallbackApproverId", x.PrincipalID}
                        }
                    }).ToList();
            }

            return new List<ApproverRequirementDto>()
            {
                new ApproverRequirementDto()
                {
                    Type = (int) requirement.Type
                }
            };
        }
    }
}
