/*
 * Aggregate root that describes a reusable template for provisioning one kind of resource within a
 * tenant. It holds a name and description, a validated property bag, a naming rule, policy
 * references and the application version it was made with. The constructor sets the fixed fields
 * and then runs the same public mutators used for later edits, so construction enforces the same
 * checks: a non-blank name and description and a non-null, valid property bag. Identity is the
 * typed template id alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.Point.Domain.SeedWork;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateProperties;

namespace MivaVex.Point.Provisioning.Domain.ResourceTemplates
{
    public class ResourceTemplate: Entity, IAggregateRoot
    {
        public ResourceTemplateId Id { get; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public ResourceProvisionTypeEnum ResourceType { get; }

        public ApprovalPolicyId ApprovalPolicyId { get; private set; }

        public int? PermissionsReviewPolicyId { get; private set; }
        
        public TemplatePropertyBag PropertyBag { get; private set; }

        public ApplicationVersion ApplicationVersion { get; private set; }

        public TenantId TenantId { get; }

        public DateTime CreatedOn { get; private set; }
        
        public AdminId CreatedBy { get; private set; }

        public NamingRule NamingRule { get; private set; }

        public IReadOnlyCollection<MivaVexPolicy> MivaVexPolicies { get; private set; }
        
        public ResourceTemplate(ResourceTemplateId id,
                                string name,
                                string description,
                                ResourceProvisionTypeEnum resourceType,
                                ApprovalPolicyId approvalPolicyId,
                                int? permissionsReviewPolicyId,
                                NamingRule namingRule,
                                IEnumerable<MivaVexPolicy> mivaVexPolicies,
                                TemplatePropertyBag propertyBag,
                                ApplicationVersion applicationVersion,
                                TenantId tenantId,
                                DateTime createdOn,
                                AdminId createdBy)
        {
            Id = id;
            TenantId = tenantId;
            ResourceType = resourceType;
            ApplicationVersion = applicationVersion;
            CreatedBy = createdBy;
            CreatedOn = createdOn;

            // Because the constructor routes through the mutators, a template that fails
            // validation is never constructed. Describe throws first, then DefineProperties.
            Describe(name, description);
            DefineProperties(propertyBag);
            AssignNamingRule(namingRule);
            AssignMivaVexPolicies(mivaVexPolicies);
            AssignApprovalPolicy(approvalPolicyId);
            AssignPermissionsReviewPolicy(permissionsReviewPolicyId);
        }

        /// <summary>
        /// Both values are checked before either is assigned, so a failed call leaves the previous
        /// name and description unchanged.
        /// </summary>
        public void Describe(string name, string description)
        {
            if (String.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("Resource template must have a name specified");
            }

            if (String.IsNullOrWhiteSpace(description))
            {
                throw new ArgumentException("Resource template must have a description specified");
            }

            this.Name = name;
            this.Description = description;
        }

        /// <summary>
        /// Validation is delegated to the bag itself. An invalid bag throws
        /// InvalidPropertyBagException with the bag's error records and leaves the current bag in
        /// place.
        /// </summary>
        public void DefineProperties(TemplatePropertyBag propertyBag)
        {
            if (propertyBag == null)
            {
                throw new ArgumentNullException("TemplatePropertyBag");
            }

            if (!propertyBag.IsValid())
            {
                throw new InvalidPropertyBagException("Provided property bag is not valid for this resource type", propertyBag.PropertyBagErrorRecords);
            }

            this.PropertyBag = propertyBag;

        }

        /// <summary>
        /// Copies the input into a new list, so later changes to the caller's sequence are not
        /// seen. A null input becomes an empty collection, so MivaVexPolicies is never null.
        /// </summary>
        public void AssignMivaVexPolicies(IEnumerable<MivaVexPolicy> mivaVexPolicies)
        {
            var policies = mivaVexPolicies?.ToList();
            if (policies == null)
            {
                policies = new List<MivaVexPolicy>();
            }
            this.MivaVexPolicies = policies;
        }

        /// <summary>
        /// Stores the rule without checks, so a template may have no naming rule.
        /// </summary>
        public void AssignNamingRule(NamingRule namingRule)
        {
            this.NamingRule = namingRule;
        }

        /// <summary>
        /// Also unchecked, so a null approval policy id is accepted.
        /// </summary>
        public void AssignApprovalPolicy(ApprovalPolicyId id)
        {
            this.ApprovalPolicyId = id;
        }

        public void AssignPermissionsReviewPolicy(int? id)
        {
            this.PermissionsReviewPolicyId = id;
        }

        /// <summary>
        /// Replaces the stored version with the executing assembly's current version, through the
        /// parameterless ApplicationVersion constructor.
        /// </summary>
        public void RefreshApplicationVersion()
        {
            this.ApplicationVersion = new ApplicationVersion();
        }

        /// <summary>
        /// Identity rests on Id alone.
        /// </summary>
        protected override IEnumerable<object> GetIdentityComponents()
        {
            yield return Id;
        }

        /// <summary>
        /// Explicit interface member that exposes the typed template id as the non-generic id type.
        /// </summary>
        TypedIdValueBase IAggregateRoot.Id => Id;
    }
}
