/*
 * Defines the DTOs that return a resource template's details. The base DTO copies the template's
 * identity, description, policies, naming rule and a JSON copy of its property bag. A generic
 * subclass adds a prepared object, and an empty abstract base marks the prepared object types.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using MivaVex.Point.Application.SeedWork.Exceptions;
using MivaVex.Point.Provisioning.Application.ResourceTemplate.GetResourceTemplateDetails.PreparedObjects;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates;
using ResourceTemplateDomain = MivaVex.Point.Provisioning.Domain.ResourceTemplates;

namespace MivaVex.Point.Provisioning.Application.ResourceTemplate.GetResourceTemplateDetails
{
    /// <summary>
    /// KnownType lets DataContract-based serializers accept the listed derived type where the
    /// declared type is ResourceTemplateDetailsDto.
    /// </summary>
    [
        KnownType(typeof(ResourceTemplateDetailsWithPreparedObjectDto<PreparedMicrosoftTeamDto>))
    ]
    public class ResourceTemplateDetailsDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public ResourceProvisionTypeEnum ResourceType { get; set; }
        public int? ApprovalPolicy { get; set; }
        public int? PermissionsReviewPolicy { get; set; }
        public string TemplatePropertyBag { get; set; }
        public string ApplicationVersion { get; set; }
        public int TenantId { get; set; }
        public List<MivaVexPolicyDto> MivaVexPolicies { get; set; }
        public string NamePrefix { get; set; }
        public string NameSuffix { get; set; }

        /// <summary>
        /// True when the prefix or the suffix holds text that is not just whitespace. For example,
        /// prefix "HR-" with a null suffix gives true, while "  " with null gives false.
        /// </summary>
        public bool CreateNameRule
        {
            get
            {
                return !string.IsNullOrWhiteSpace(NamePrefix) || !string.IsNullOrWhiteSpace(NameSuffix);
            }
        }
        /// <summary>
        /// A template without an approval policy or naming rule gives null ApprovalPolicy,
        /// NamePrefix and NameSuffix, so CreateNameRule is false.
        /// </summary>
        public ResourceTemplateDetailsDto(ResourceTemplateDomain.ResourceTemplate template)
        {
            Name = template.Name;
            ApprovalPolicy = template.ApprovalPolicyId?.Value;
            Id = template.Id.Value;
            ResourceType = template.ResourceType;
            Description = template.Description;
            TenantId = template.TenantId.Value;
            ApplicationVersion = template.ApplicationVersion.Value;
            // The property bag is sent as a Json.NET string rather than as an object graph.
            TemplatePropertyBag = JsonConvert.SerializeObject(template.PropertyBag);
            MivaVexPolicies = template.MivaVexPolicies.Select(x => new MivaVexPolicyDto { Id = x.PolicyId, Type = x.PolicyType }).ToList();
            PermissionsReviewPolicy = template.PermissionsReviewPolicyId;
            NamePrefix = template.NamingRule?.Prefix;
            NameSuffix = template.NamingRule?.Suffix;
        }
    }

    public class MivaVexPolicyDto
    {
        public int Id { get; set; }
        public MivaVexPolicyType Type { get; set; }

    }

    /// <summary>
    /// Internal, so callers only see it through the public base type. The prepared object is an
    /// extra property alongside the inherited fields.
    /// </summary>
    internal class ResourceTemplateDetailsWithPreparedObjectDto<T> : ResourceTemplateDetailsDto where T : PreparedObjectDto
    {
        public T PreparedObject { get; set; }

        public ResourceTemplateDetailsWithPreparedObjectDto(ResourceTemplateDomain.ResourceTemplate template, T preparedObject) : base(template)
        {
            PreparedObject = preparedObject;
        }
    }

    /// <summary>
    /// Empty base type, used only as the constraint on the prepared-object DTO's type argument and
    /// as the parent of the per-resource prepared shapes.
    /// </summary>
    public abstract class PreparedObjectDto
    {
        
    }
}
