using System.Collections.Generic;
using MediatR;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Provisioning.Application.Configuration;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateProperties;

namespace MivaVex.Point.Provisioning.Application.ResourceTemplate.PublishResourceTemplate
{
    /// <summary>
    /// Creates or updates a resource template. A null TemplateId means create, and any other value
    /// names the template to overwrite. It carries the descriptive fields, the optional approval
    /// and permissions-review policy ids, and the resource type with its properties. It also
    /// carries the policy ids, an optional name prefix and suffix, and the author's id. The int
    /// result is the template's id.
    /// </summary>
    public class PublishResourceTemplateCommand : CommandBase<int>, IProvisioningCommand<int>
    {
        public int? TemplateId { get; }
        public int TenantId { get; }
        public string Name { get; }
        public string Description { get; }
        public int? ApprovalPolicyId { get; }
        public int? PermissionsReviewPolicyId { get; }
        public ResourceProvisionTypeEnum ResourceType { get; }
        public IEnumerable<ITemplateProperty> Properties { get; }
        public IEnumerable<int> MivaVexPolicies { get; }
        public string NamePrefix { get; }
        public string NameSuffix { get; }
        public int AuthoredById { get; }

        /// <summary>
        /// The author id parameter is stored in AuthoredById.
        /// </summary>
        public PublishResourceTemplateCommand(int? templateId, int tenantId, string name,
            string description, int? approvalPolicyId, int? permissionsReviewPolicyId, ResourceProvisionTypeEnum resourceType, IEnumerable<ITemplateProperty> properties, IEnumerable<int> mivaVexPolicies, string namePrefix, string nameSuffix, int authroredById)
        {
            TemplateId = templateId;
            TenantId = tenantId;
            Name = name;
            Description = description;
            ApprovalPolicyId = approvalPolicyId;
            PermissionsReviewPolicyId = permissionsReviewPolicyId;
            ResourceType = resourceType;
            Properties = properties;
            MivaVexPolicies = mivaVexPolicies;
            NamePrefix = namePrefix;
            NameSuffix = nameSuffix;
            AuthoredById = authroredById;
        }
    }
}
