/*
 * Converts between the domain ResourceProvisionRequest and the ProvisioningRequest row that Entity
 * Framework stores. Enums are stored as ints and the provision object as a JSON string. When a row
 * is read back, that string is deserialized into a concrete class chosen by the stored provision
 * type, and only Microsoft Team has a mapping.
 */
using System;
using Newtonsoft.Json;
using MivaVex.Point.Infrastructure.Shared.Database;
using MivaVex.Point.Infrastructure.Shared.Domain;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Domain.ValueObjects.MicrosoftTeams;
using MivaVex.SecurityManager.DataLayer;

namespace MivaVex.Point.Provisioning.Infrastructure.ResourceProvisionRequests
{
    internal class ResourceProvisionRequestMapper : EfDomainEntityMapper<
        ResourceProvisionRequest, ProvisioningRequest>
    {
        public ResourceProvisionRequestMapper(UnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// The stored type number selects the class to deserialize into. Any other number throws
        /// NotSupportedException, so loading a row of an unmapped type fails.
        /// </summary>
        private ProvisionObjectBase deserializeProvisionObject(ProvisioningRequest request)
        {
            switch (request.ResourceProvisionType)
            {
                case (int) ResourceProvisionTypeEnum.MicrosoftTeam:
                    return JsonConvert.DeserializeObject<MicrosoftTeam>(request.ProvisionObject);
                default:
                    throw new NotSupportedException($"Mapping for provision type: {request.ResourceProvisionType} not defined");
            }
        }
        
        public override void MapToEfDto(ResourceProvisionRequest domainEntity, ProvisioningRequest dto)
        {
            dto.ID = domainEntity.Id.Value;
            dto.RequesterID = domainEntity.RequesterId;
            dto.TenantID = domainEntity.TenantId;
            dto.RequestedOn = domainEntity.RequestedOn;
            dto.TemplateID = domainEntity.TemplateId;
            dto.State = (int) domainEntity.State;
            dto.ResourceProvisionType = (int) domainEntity.ResourceProvisionType;
            // This uses default JsonConvert settings, so no type name is written into the JSON;
            // reading it back depends entirely on ResourceProvisionType.
            dto.ProvisionObject = JsonConvert.SerializeObject(domainEntity.ProvisionObject);
            // An error message longer than 2048 characters is cut to its first 2048; a
            // 3000-character message keeps characters 0 to 2047. A null message stays null,
            // because the comparison against a null length is false.
            dto.ErrorMsg = domainEntity.ErrorMsg?.Length > 2048 ? domainEntity.ErrorMsg.Substring(0, 2048) : domainEntity.ErrorMsg;
        }

        public override ResourceProvisionRequest MapToDomainEntity(ProvisioningRequest dto)
        {
            return new ResourceProvisionRequest(
                ResourceProvisionRequestId.Of(dto.ID),
                dto.TenantID,
                dto.RequesterID,
                dto.TemplateID,
                dto.RequestedOn,
                (ResourceProvisionStateEnum) dto.State,
                (ResourceProvisionTypeEnum) dto.ResourceProvisionType,
                deserializeProvisionObject(dto),
                dto.ErrorMsg
            );
        }
    }
}
