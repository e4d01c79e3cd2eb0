/*
 * Converts resource templates in both directions between the domain entity and the Entity
 * Framework row. MapToEfDto overwrites the scalar columns and stores the property bag as a JSON
 * string. It also replaces the naming creation rule and syncs the applied-policy rows through a
 * base-class helper. MapToDomainEntity reads the same pieces back and rebuilds the property bag
 * through the injected factory, which is chosen by the row's resource type. The naming rule is
 * stored as the CreationRule whose Type is 0, so both directions depend on that value.
 */
namespace MivaVex.Point.Provisioning.Infrastructure.ResourceTemplates
{
    using Domain.ResourceProvisionRequests;
    using Domain.ResourceTemplates;
    using Domain.ResourceTemplates.TemplateProperties;
    using Newtonsoft.Json;
    using Point.Infrastructure.Shared.Database;
    using Point.Infrastructure.Shared.Domain;
    using System;
    using System.Linq;
    using SecurityManager.DataLayer;
    using ResourceTemplate = Domain.ResourceTemplates.ResourceTemplate;

    public class ResourceTemplateMapper : EfDomainEntityMapper<ResourceTemplate, SecurityManager.DataLayer.ResourceTemplate>
    {
        private readonly IPropertyBagFactory _propertyBagFactory;

        public ResourceTemplateMapper(UnitOfWork unitOfWork, IPropertyBagFactory _propertyBagFactory) : base(unitOfWork)
        {
            this._propertyBagFactory = _propertyBagFactory;
        }

        public override void MapToEfDto(ResourceTemplate domainEntity, SecurityManager.DataLayer.ResourceTemplate dto)
        {
            basicMapToDto(domainEntity, dto);
            // MapToDomainEntity deserializes this string as a sequence of
            // TemplateProperty<object>, so the serialized form of TemplatePropertyBag has to match
            // that shape.
            mapPropertyBag(domainEntity.PropertyBag, dto);
            mapNamingPolicy(domainEntity, dto);
            // The two converters are passed to the base helper, one for each direction: the domain
            // policy to a row holding only its PolicyId, and a row back to a policy.
            mapValueObjectCollectionToEfEntities(domainEntity.MivaVexPolicies, dto.ResourceTemplateAppliedPolicies, mapMivaVexPoliciesToDto, mapToValueObject);
        }

        private static void mapNamingPolicy(ResourceTemplate domainEntity, SecurityManager.DataLayer.ResourceTemplate dto)
        {
            // SingleOrDefault throws InvalidOperationException if a row holds more than one Type 0
            // rule, so at most one naming rule per template is expected.
            var existingNamingRule = dto.CreationRules.SingleOrDefault(x => x.Type.Equals(0));
            if (domainEntity.NamingRule == null)
            {
                // A template without a naming rule loses its stored Type 0 rule.
                dto.CreationRules.Remove(existingNamingRule);
            }
            else
            {
                // A new CreationRule is always built rather than editing the stored one. The old
                // rule is removed before the new one is added, so the row ends up with one Type 0
                // rule.
                var newNamingRule = new CreationRule
                {
                    Type = 0,
                    TemplateID = domainEntity.Id.Value,
                    NamingRule_Prefix = domainEntity.NamingRule.Prefix,
                    NamingRule_Suffix = domainEntity.NamingRule.Suffix
                };
                if (existingNamingRule != null)
                {
                    dto.CreationRules.Remove(existingNamingRule);
                }
                dto.CreationRules.Add(newNamingRule);
            }
        }

        private ResourceTemplateAppliedPolicy mapMivaVexPoliciesToDto(MivaVexPolicy policy)
        {
            return new ResourceTemplateAppliedPolicy
            {
                PolicyId = policy.PolicyId
            };
        }

        private MivaVexPolicy mapToValueObject(ResourceTemplateAppliedPolicy dto)
        {
            // The policy type is read from the Policy navigation, so that related row must be
            // loaded; if Policy is null, a NullReferenceException is thrown.
            return new MivaVexPolicy(dto.PolicyId, (MivaVexPolicyType)dto.Policy.Type);
        }

        private static void mapPropertyBag(TemplatePropertyBag entityPropertyBag, SecurityManager.DataLayer.ResourceTemplate dto)
        {
            dto.PropertyBag = JsonConvert.SerializeObject(entityPropertyBag);
        }

        private static void basicMapToDto(ResourceTemplate entity, SecurityManager.DataLayer.ResourceTemplate dto)
        {
            dto.Name = entity.Name;
            dto.Description = entity.Description;
            // The primary key is copied from the domain entity, so the row's Id is overwritten
            // with the entity's value.
            dto.Id = entity.Id.Value;
            dto.ResourceType = (int)entity.ResourceType;
            // A template with no approval policy writes null to the nullable column.
            dto.ApprovalPolicyId = entity.ApprovalPolicyId?.Value;
            dto.PermissionsReviewPolicyId = entity.PermissionsReviewPolicyId;
            dto.TenantId = entity.TenantId.Value;
            dto.ApplicationVersion = entity.ApplicationVersion.Value;
            dto.CreatedBy = entity.CreatedBy.Value;
            dto.CreatedOn = entity.CreatedOn;
        }

        public override ResourceTemplate MapToDomainEntity(SecurityManager.DataLayer.ResourceTemplate dto)
        {
            // Builds one MivaVexPolicy per applied-policy row, the same way mapToValueObject does,
            // and needs each row's Policy navigation in the same way.
            var mivaVexPolicies = getMivaVexPoliciesFromDto(dto.ResourceTemplateAppliedPolicies);
            var propertyBagProperties = JsonConvert.DeserializeObject<System.Collections.Generic.IEnumerable<TemplateProperty<object>>>(dto.PropertyBag);
            var propertyBag = _propertyBagFactory.Create(propertyBagProperties, (ResourceProvisionTypeEnum)dto.ResourceType);
            // The read side takes the first Type 0 rule with FirstOrDefault, while the write side
            // uses SingleOrDefault and throws when there are several.
            var namingRuleDto = dto.CreationRules.FirstOrDefault(x => x.Type == 0);
            var namingRule = namingRuleDto == null ? null : NamingRule.Create(namingRuleDto.NamingRule_Prefix, namingRuleDto.NamingRule_Suffix);
            // A null column gives a null ApprovalPolicyId, mirroring the ?.Value used in
            // basicMapToDto.
            var approvalPolicyId = dto.ApprovalPolicyId.HasValue ? ApprovalPolicyId.Of(dto.ApprovalPolicyId.Value) : null;
            
            var domainEntity = new ResourceTemplate(
                ResourceTemplateId.Of(dto.Id),
                dto.Name,
                dto.Description,
                (ResourceProvisionTypeEnum)dto.ResourceType,
                approvalPolicyId,
                dto.PermissionsReviewPolicyId,
                namingRule,
                mivaVexPolicies,
                propertyBag,
                new ApplicationVersion(dto.ApplicationVersion),
                TenantId.Of(dto.TenantId),
                dto.CreatedOn,
                AdminId.Of(dto.CreatedBy)
            );

            return domainEntity;
        }

        private System.Collections.Generic.IEnumerable<MivaVexPolicy> getMivaVexPoliciesFromDto(
            System.Collections.Generic.ICollection<ResourceTemplateAppliedPolicy> dtoResourceTemplateAppliedPolicies)
        {
            var mivaVexPolicies = new System.Collections.Generic.List<MivaVexPolicy>();
            foreach (var dtoPolicy in dtoResourceTemplateAppliedPolicies)
            {
                mivaVexPolicies.Add(new MivaVexPolicy(dtoPolicy.PolicyId, (MivaVexPolicyType)dtoPolicy.Policy.Type));
            }
            return mivaVexPolicies;
        }
    }
}
