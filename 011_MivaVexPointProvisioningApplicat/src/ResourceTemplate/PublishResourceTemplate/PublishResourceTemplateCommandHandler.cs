/*
 * Publishes a resource template. It builds a new one when no id is given, or otherwise overwrites
 * the tenant's existing template. The value objects are built first: policies, a property bag from
 * the factory, a naming rule, and the approval, tenant and author ids. These then go into a new
 * aggregate or through the existing one's mutators. The template is then added or updated, and its
 * id is returned.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Application.SeedWork.Exceptions;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateProperties;
using ResourceTemplateDomain = MivaVex.Point.Provisioning.Domain.ResourceTemplates;

namespace MivaVex.Point.Provisioning.Application.ResourceTemplate.PublishResourceTemplate
{
    public class PublishResourceTemplateCommandHandler : ICommandHandler<PublishResourceTemplateCommand, int>
    {
        private readonly IResourceTemplateRepository _resourceTemplateRepository;
        private readonly IPropertyBagFactory _propertyBagFactory;

        public PublishResourceTemplateCommandHandler(IResourceTemplateRepository resourceTemplateRepository, IPropertyBagFactory propertyBagFactory)
        {
            _resourceTemplateRepository = resourceTemplateRepository;
            _propertyBagFactory = propertyBagFactory;
        }

        public async Task<int> Handle(PublishResourceTemplateCommand request, CancellationToken cancellationToken)
        {
            var isNew = !request.TemplateId.HasValue;

            var mivaVexPolicies = request.MivaVexPolicies
                .Select(policyId => new MivaVexPolicy(policyId)).ToList();

            // The bag is built from the request's resource type. On update the template's stored
            // ResourceType is not reassigned, so this is the only use of the request's type in
            // that case.
            var propertyBag = _propertyBagFactory.Create(request.Properties, request.ResourceType);

            var namingRule = getNamingRule(request.NamePrefix, request.NameSuffix);

            // A missing approval policy id stays null instead of being wrapped. This null is
            // passed on as is to the constructor or to AssignApprovalPolicy.
            var approvalPolicyId = request.ApprovalPolicyId.HasValue ? ApprovalPolicyId.Of(request.ApprovalPolicyId.Value) : null;
            var tenantId = TenantId.Of(request.TenantId);
            var authoredById = AdminId.Of(request.AuthoredById);
            ResourceTemplateDomain.ResourceTemplate template;
            if (!isNew)
            {
                template = await _resourceTemplateRepository.GetById(ResourceTemplateId.Of(request.TemplateId.Value));
                // A template owned by another tenant gets the same ResourceMissingException as one
                // that does not exist.
                if (template == null || template.TenantId.Value != request.TenantId)
                {
                    throw new ResourceMissingException(nameof(ResourceTemplate), request.TemplateId);
                }

                // Every field from the request replaces the stored one, so a null policy id or a
                // blank prefix and suffix clears what was set before. RefreshApplicationVersion
                // runs last, after all the other changes.
                template.Describe(request.Name, request.Description);
                template.DefineProperties(propertyBag);
                template.AssignNamingRule(namingRule);
                template.AssignMivaVexPolicies(mivaVexPolicies);
                template.AssignApprovalPolicy(approvalPolicyId);
                template.AssignPermissionsReviewPolicy(request.PermissionsReviewPolicyId);
                template.RefreshApplicationVersion();
            }
            else
            {
                // A new template gets its id from the repository, a fresh ApplicationVersion, and
                // the current UTC time as its creation time.
                template = new ResourceTemplateDomain.ResourceTemplate(_resourceTemplateRepository.NextId(),
                    request.Name, request.Description, request.ResourceType, approvalPolicyId, request.PermissionsReviewPolicyId, namingRule, mivaVexPolicies, 
                    propertyBag, new ApplicationVersion(), tenantId, System.DateTime.UtcNow, authoredById);
            }

            // The same isNew flag chooses between Add and Update, so a loaded template is never
            // added a second time.
            if (isNew)
            {
                _resourceTemplateRepository.Add(template);
            }
            else
            {
                _resourceTemplateRepository.Update(template);
            }

            return template.Id.Value;
        }


        /// <summary>
        /// Chooses the NamingRule factory from which parts hold text. For example, ("HR-", "") uses
        /// CreateWithPrefix, (null, "-EU") uses CreateWithSuffix, and two blank values give null,
        /// which means no naming rule.
        /// </summary>
        private NamingRule getNamingRule(string prefix, string suffix)
        {
            if (!string.IsNullOrWhiteSpace(prefix) && !string.IsNullOrWhiteSpace(suffix))
            {
                return NamingRule.Create(prefix, suffix);
            }

            if (!string.IsNullOrWhiteSpace(prefix) && string.IsNullOrWhiteSpace(suffix))
            {
                return NamingRule.CreateWithPrefix(prefix);
            }

            if (string.IsNullOrWhiteSpace(prefix) && !string.IsNullOrWhiteSpace(suffix))
            {
                return NamingRule.CreateWithSuffix(suffix);
            }

            return null;
        }
    }
}
