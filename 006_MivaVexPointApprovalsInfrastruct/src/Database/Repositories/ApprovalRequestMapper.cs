/*
 * Converts between the domain ApprovalRequest and its Entity Framework entity, in both directions.
 * Writing copies the scalar fields first, then the item id, then syncs stage entities through the
 * base collection helper. Each stage in turn syncs its approver responses as value objects.
 * Finally the foreign keys are stamped on every stage and response. Reading rebuilds stages
 * ordered by StageId and their responses. Either direction throws NotSupportedException for any
 * item type other than PROVISION_RESOURCE_REQUEST.
 */
using System;
using System.Data.Entity;
using System.Linq;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MivaVex.Point.Approvals.Domain.Tenants;
using MivaVex.Point.Application.SeedWork;
using MivaVex.Point.Infrastructure.Shared.Database;
using MivaVex.Point.Infrastructure.Shared.Domain;
using MivaVex.SecurityManager.DataLayer;
using DataLayer = MivaVex.SecurityManager.DataLayer;
using ApprovalRequest = MivaVex.Point.Approvals.Domain.ApprovalRequests.ApprovalRequest;

namespace MivaVex.Point.Approvals.Infrastructure.Database.Repositories;

internal class ApprovalRequestMapper : EfDomainEntityMapper<ApprovalRequest, DataLayer.ApprovalRequest>
{
    public ApprovalRequestMapper(UnitOfWork unitOfWork) : base(unitOfWork)
    {
    }

    public override void MapToEfDto(ApprovalRequest domainEntity, DataLayer.ApprovalRequest dto)
    {
        dto.Id = domainEntity.Id.Value;
        dto.TenantId = domainEntity.TenantId.Value;
        // A null domain PolicyId keeps the stored value rather than clearing it. For example, a
        // stored 7 stays 7.
        dto.PolicyId = domainEntity.PolicyId?.Value ?? dto.PolicyId;
        dto.RequesterId = domainEntity.RequesterId.Value;
        dto.RequestItem_Type = domainEntity.ApprovableItem.Type.Value;
        dto.Status = (int)domainEntity.Status;
        dto.RequestItem_Type = domainEntity.ApprovableItem.Type.Value;
        dto.RequestItem_Name = domainEntity.ApprovableItem.Name;
        dto.RequestedOn = domainEntity.RequestedOn;
        // As with PolicyId, a null domain ResolvedOn never clears a date already stored.
        dto.ResolvedOn = domainEntity.ResolvedOn ?? dto.ResolvedOn;

        // The domain item identifier is cast to int for the provision-request column. Any other
        // type throws before the stages are mapped.
        if (domainEntity.ApprovableItem.Type.Value == "PROVISION_RESOURCE_REQUEST")
        {
            dto.RequestItem_ProvisionResourceRequestId = (int)domainEntity.ApprovableItem.Identifier.Value;
        }
        else
        {
            throw new NotSupportedException(
                $"Persisting approval requests for the {dto.RequestItem_Type} is not currently supported");
        }

        // Each domain stage is paired with the existing stage entity that has the same StageId.
        // The last callback sets that stage's RequestId to the request id.
        mapDomainEntitiesCollectionToEfDtos<IApprovalProcessStage, ApprovalRequestProcessStage>(
            domainEntity.Stages,
            dto.ApprovalRequestProcessStages,
            mapProcessStageDefinitionToDto,
            (stage, stageDto) => stageDto.StageId == stage.Id.Value,
            false,
            (stage, stageDto) => stageDto.RequestId = dto.Id);
        
        // This pass gives each response the request id and its stage's StageId. The stage's own
        // RequestId is set here only when it has responses; stages without responses depend on the
        // callback above.
        dto.ApprovalRequestProcessStages.ForEach(stage =>
        {
            stage.ApprovalRequestResponses.ForEach(x =>
            {
                stage.RequestId = dto.Id;
                x.RequestId = dto.Id;
                x.StageId = stage.StageId;
            });
        });
    }

    /// <summary>
    /// The entity is created through the context's set, so Entity Framework may return a proxy
    /// type. It is not added to the set here.
    /// </summary>
    private ApprovalRequestRespons mapApproverResponseToDto(ApproverResponse response)
    {
        var dto = _unitOfWork.DbContext.Set<ApprovalRequestRespons>().Create();
        dto.ApproverId = response.ApproverId.Value;
        // The status is narrowed to byte, so the enum values stored must fit within 0 to 255.
        dto.Status = (byte)response.Status;
        dto.Comment = response.Comment;
        dto.ResolvedOn = response.ResolvedOn;
        
        return dto;
    }

    /// <summary>
    /// This reverses mapApproverResponseToDto. Note the constructor order: ResolvedOn comes before
    /// Comment.
    /// </summary>
    private ApproverResponse maDtoToApproverResponse(ApprovalRequestRespons dto)
    {
        return new ApproverResponse(
            ApproverId.Of(dto.ApproverId),
            (ApproverResponseStatusEnum)dto.Status,
            dto.ResolvedOn,
            dto.Comment);
    }
    
    /// <summary>
    /// The base collection helper calls this for each stage. It writes the scalar fields, then
    /// syncs the responses in both directions through the two response mappers.
    /// </summary>
    private void mapProcessStageDefinitionToDto(IApprovalProcessStage processStage, ApprovalRequestProcessStage dto)
    {
        dto.StageId = processStage.Id.Value;
        dto.Status = (int)processStage.Status;
        dto.Name = processStage.Name;

        mapValueObjectCollectionToEfEntities<ApproverResponse, ApprovalRequestRespons>(
            processStage.Responses, 
            dto.ApprovalRequestResponses, 
            mapApproverResponseToDto, 
            maDtoToApproverResponse, 
            false);
    }

    public override ApprovalRequest MapToDomainEntity(DataLayer.ApprovalRequest dto)
    {
        object approvedItemIdAsObject = null;
        // This applies the same type check as MapToEfDto. The provision-request id is boxed as
        // object for ApprovableItemId.Of.
        if (dto.RequestItem_Type == "PROVISION_RESOURCE_REQUEST")
        {
            approvedItemIdAsObject = dto.RequestItem_ProvisionResourceRequestId;
        }
        else
        {
            throw new NotSupportedException(
                $"Persisting approval requests for the {dto.RequestItem_Type} is not currently supported");
        }

        // Stages are ordered by StageId whatever their load order. For example, ids 3, 1, 2 become
        // 1, 2, 3 in the domain list.
        var processStageDefinitions = dto.ApprovalRequestProcessStages
            .OrderBy(x => x.StageId)
            .Select(x => new ApprovalProcessStage(
                ApprovalProcessStageId.Of(x.StageId),
                x.Name,
                (ApprovalProcessStageStatusEnum)x.Status,
                x.ApprovalRequestResponses.Select(maDtoToApproverResponse)
            ))
            .ToList();

        return new ApprovalRequest(
            ApprovalRequestId.Of(dto.Id),
            TenantId.Of(dto.TenantId),
            RequesterId.Of(dto.RequesterId),
            new ApprovableItem(
                ApprovableItemType.Of(dto.RequestItem_Type),
                ApprovableItemId.Of(approvedItemIdAsObject),
                dto.RequestItem_Name),
            (ApprovalRequestStatusEnum)dto.Status,
            processStageDefinitions,
            dto.RequestedOn
        );
    }
}
