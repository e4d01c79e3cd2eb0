/*
 * Converts approval policies between the domain model and Entity Framework rows, in both
 * directions. MapToEfDto copies the policy's own fields, then uses the base class collection
 * helper to sync stage definition rows, and each stage syncs its approver requirement rows as
 * value objects. MapToDomainEntity rebuilds a policy from a loaded row graph, so stage definitions
 * and their requirements must already be loaded. The approver requirement type id picks the
 * concrete requirement class in both directions, and an unknown type raises NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies.ApproverRequirements;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MivaVex.Point.Approvals.Domain.Tenants;
using MivaVex.Point.Infrastructure.Shared.Database;
using MivaVex.Point.Infrastructure.Shared.Domain;
using EfApprovalPolicyDto = MivaVex.SecurityManager.DataLayer.ApprovalPolicy;
using EfApprovalStageDefinitionDto = MivaVex.SecurityManager.DataLayer.ApprovalStageDefinition;
using EfApprovalStageRequirementDto = MivaVex.SecurityManager.DataLayer.ApprovalStageRequirement;

namespace MivaVex.Point.Approvals.Infrastructure.Database.Repositories
{
    internal class ApprovalPolicyMapper : EfDomainEntityMapper<ApprovalPolicy, EfApprovalPolicyDto>
    {
        public ApprovalPolicyMapper(UnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        public override void MapToEfDto(ApprovalPolicy domainEntity, EfApprovalPolicyDto dto)
        {
            basicMapToDto(domainEntity, dto);
            
            // A stage row is paired with the domain stage whose Id.Value equals the row's Id, and
            // the last callback stamps each stage row with this policy's id as PolicyId.
            mapDomainEntitiesCollectionToEfDtos(domainEntity.StageDefinitions, dto.ApprovalStageDefinitions,
                mapStageDefinitionToDto, (stageEntity, stageDto) => stageEntity.Id.Value == stageDto.Id,
                false,
                (stageEntity, stageDto) => stageDto.PolicyId = domainEntity.Id.Value
            );
        }
        
        private static void basicMapToDto(ApprovalPolicy policy, EfApprovalPolicyDto dto)
        {
            dto.Name = policy.Name;
            dto.Description = policy.Description;
            dto.TenantId = policy.TenantId.Value;
            dto.InDraftMode = policy.InDraftMode;
            dto.Id = policy.Id.Value;
            dto.IsAutoApprove = policy.IsAutoApprovePolicy;
        }

        public override ApprovalPolicy MapToDomainEntity(EfApprovalPolicyDto dto)
        {
            // Stages are sorted by ascending row id, so stage rows with ids 12 and 7 come back as
            // stage 7 first, then 12; requirement rows keep the order in which they were loaded.
            var stageDefinition = dto.ApprovalStageDefinitions.OrderBy(x => x.Id).Select(x => new ApprovalStageDefinition(ApprovalStageDefinitionId.Of(x.Id), x.Name, x.Description,
                x.ApprovalStageRequirements.Select(mapStageRequirementDtoToValueObject))).ToList();
            
            // The rebuilt policy gets an empty approvable item type list, and nothing from the row
            // fills it.
            var approvableItemTypes = new List<ApprovableItemType>();
            
            return new ApprovalPolicy(
                ApprovalPolicyId.Of(dto.Id),
                TenantId.Of(dto.TenantId),
                1,
                dto.Name,
                dto.Description,
                dto.InDraftMode,
                approvableItemTypes,
                stageDefinition,
                dto.IsAutoApprove);
        }
        
        private void mapStageDefinitionToDto(IApprovalStageDefinition stageDefinition, EfApprovalStageDefinitionDto dto)
        {
            dto.Id = stageDefinition.Id.Value;
            dto.Description = stageDefinition.Description;
            dto.Name = stageDefinition.Name;
            
            // Requirements are value objects, so both converters go to the helper: one builds a
            // row from a requirement and the other rebuilds a requirement from an existing row.
            mapValueObjectCollectionToEfEntities(stageDefinition.Approvers, dto.ApprovalStageRequirements,
                mapStageRequirementValueObjectToDto, mapStageRequirementDtoToValueObject, false);
        }
        
        private EfApprovalStageRequirementDto mapStageRequirementValueObjectToDto(ApproverRequirement approverRequirement)
        {
            // The row instance comes from the unit of work's DbContext through Set().Create()
            // instead of a plain constructor.
            var dto = _unitOfWork.DbContext.Set<EfApprovalStageRequirementDto>().Create();
            
            dto.Type = approverRequirement.Type.Id;
            
            // What PrincipalId holds depends on the type: the approver for a specific person, the
            // optional fallback for a manager, and nothing for a point admin; any other type
            // throws before a row is returned.
            if (approverRequirement.Type.Equals(ApproverRequirementType.ApprovedBySpecificPerson))
            {
                dto.PrincipalId = ((SpecificPersonApproverRequirement)approverRequirement).ApproverId.Value;
            }
            else if (Equals(approverRequirement.Type, ApproverRequirementType.ApprovedByManager))
            {
                var approver = ((ApproveByManagerRequirement)approverRequirement).FallbackApproverId;

                if (approver != null)
                    dto.PrincipalId = approver.Value;
            }
            else if (Equals(approverRequirement.Type, ApproverRequirementType.ApprovedByPointAdmin)){}
         
            else throw new NotSupportedException("The mapping is not supported");

            return dto;
        }

        /// <summary>
        /// This is the reverse of the mapping above. A specific-person row without a PrincipalId
        /// throws, a manager row turns a missing PrincipalId into a null fallback, and a
        /// point-admin row ignores PrincipalId.
        /// </summary>
        private ApproverRequirement mapStageRequirementDtoToValueObject(EfApprovalStageRequirementDto dto)
        {
            if (dto.Type == ApproverRequirementType.ApprovedBySpecificPerson.Id)
            {
                if (!dto.PrincipalId.HasValue)
                {
                    throw new NotSupportedException("PrincipalId must exist when dealing with a specific person type");
                }
                
                return new SpecificPersonApproverRequirement(ApproverId.Of(dto.PrincipalId.Value));
            }

            if (dto.Type == ApproverRequirementType.ApprovedByManager.Id)
            {
                return new ApproveByManagerRequirement(dto.PrincipalId.HasValue ? ApproverId.Of(dto.PrincipalId.Value) : null);
            }

            if (dto.Type == ApproverRequirementType.ApprovedByPointAdmin.Id)
            {
                return new ApproveByPointAdminRequirement();
            }

            throw new NotSupportedException("The mapping is not supported");
        }
    }
}
