/*
 * Builds a MicrosoftTeam from a requester's input and a resource template. GenerateMicrosoftTeam
 * first asks the template preparer for a prepared team. It then derives the name, privacy, Outlook
 * visibility and member list from template properties; a property whose RequesterPermissionLevel
 * is Block makes the template override what the requester chose. The merged member list is checked
 * against optional max and min owner policies that are loaded from the policy repository. Finally
 * the group client checks the tenant for the team's mail nickname, and creation is rejected if
 * that nickname is already taken.
 */
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using System.Threading.Tasks;
using MivaVex.Point.Provisioning.Domain.ValueObjects.MicrosoftTeams;
using System.Collections.Generic;
using System.Linq;
using MivaVex.Point.Domain.SeedWork;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.Point.Provisioning.Application.ResourceTemplate;
using MivaVex.Point.Provisioning.Application.ResourceTemplate.GetResourceTemplateDetails.PreparedObjects;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateProperties;
using MivaVex.Point.Provisioning.Infrastructure.Clients;
using JArray = Newtonsoft.Json.Linq.JArray;
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetResourceProvisionRequestDetails.ProvisionObject;
using Newtonsoft.Json.Linq;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates;

namespace MivaVex.Point.Provisioning.Infrastructure.ResourceProvisionRequests
{
    /// <summary>
    /// Used only through GenerateMicrosoftTeam; the private helpers each resolve one part of the
    /// team.
    /// </summary>
    internal class ProvisionObjectFactory : IProvisionObjectFactory
    {
        private readonly IPolicyEnforcementRepository _policyEnforcementRepository;
        private readonly IResourceTemplatePreparer _resourceTemplatePreparer;
        private readonly IGroupClient _groupClient;

        public ProvisionObjectFactory(
            IPolicyEnforcementRepository policyEnforcementRepository,
            IResourceTemplatePreparer resourceTemplatePreparer,
            IGroupClient groupClient)
        {
            _policyEnforcementRepository = policyEnforcementRepository;
            _resourceTemplatePreparer = resourceTemplatePreparer;
            _groupClient = groupClient;
        }

        public async Task<MicrosoftTeam> GenerateMicrosoftTeam(MicrosoftTeamUserInput userInput, ResourceTemplate template)
        {
            // The preparer receives the requester id, and its result supplies the template-defined
            // owners and members that getTeamMembersList merges first.
            var preparedTeam = await _resourceTemplatePreparer.GeneratePreparedObjectFromTemplate(template, userInput.RequesterId) as PreparedMicrosoftTeamDto;
            var teamName = generateTeamName(userInput, template);
            var isPrivate = getIsPrivateProperty(userInput, template);
            var showInOutlook = getShowInOutlookProperty(template);
            var teamMembers = await getTeamMembersList(preparedTeam, userInput, template);
            // The Teams template id always comes from the template's "msTemplateId" property;
            // requester permission levels are not consulted for it.
            var microsoftTeam = new MicrosoftTeam(teamName, template.PropertyBag.GetProperty<string>("msTemplateId").Value, userInput.Description, isPrivate, showInOutlook, teamMembers);
            // The nickname is read from the constructed team, so this duplicate check must come
            // after construction.
            if (_groupClient.GroupWithMailNicknameExists(microsoftTeam.MailNickname, userInput.TenantId).GetAwaiter().GetResult())
            {
                throw new BrokenBusinessRuleException(BusinessRuleViolation.FromRule(BusinessRules.CannotCreateTeamWithExistingName));
            }
            return microsoftTeam;
        }

        /// <summary>
        /// Members are added in a fixed order: template owners, then requester owners unless
        /// blocked, then template members, then requester members unless blocked. A member entry is
        /// skipped when that user is already in the list, so a user named as both owner and member
        /// stays an owner only. Example: template owner A, requester owners [A, B], requester
        /// members [B, C] gives A (owner), B (owner), C.
        /// </summary>
        private async Task<List<MicrosoftTeamMember>> getTeamMembersList(PreparedMicrosoftTeamDto preparedTeam, MicrosoftTeamUserInput userInput, ResourceTemplate template)
        {
            List<MicrosoftTeamMember> teamMembers = new List<MicrosoftTeamMember>();

            teamMembers.AddRange(preparedTeam.Owners.Select(x => new MicrosoftTeamMember(x.Id, new List<string> { "owner" })));

            var ownersTemplateProxy = template.PropertyBag.GetProperty<JArray>("owners").RequesterPermissionLevel;
            if (ownersTemplateProxy != RequesterPermissionLevelEnum.Block)
            {
                // Requester owners already present as owners from the template are not added
                // twice.
                teamMembers.AddRange(userInput.Owners.Where(x => !teamMembers.Any(y => y.UserId == x && y.Roles.Contains("owner"))).Select(x => new MicrosoftTeamMember(x, new List<string> { "owner" })));
            }

            teamMembers.AddRange(preparedTeam.Members.Where(x => !teamMembers.Any(y => y.UserId == x.Id)).Select(x => new MicrosoftTeamMember(x.Id)));

            var membersTemplateProxy = template.PropertyBag.GetProperty<JArray>("members").RequesterPermissionLevel;
            if (membersTemplateProxy != RequesterPermissionLevelEnum.Block)
            {
                teamMembers.AddRange(userInput.Members.Where(x => !teamMembers.Any(y => y.UserId == x)).Select(x => new MicrosoftTeamMember(x)));
            }

            // Only the first MaxGroupOwners policy on the template is applied. Example: a limit of
            // 2 with 3 owners throws, and exactly 2 owners passes.
            var maxOwnersPolicy = template.MivaVexPolicies.FirstOrDefault(x => x.PolicyType == MivaVexPolicyType.MaxGroupOwners);
            if (maxOwnersPolicy != null)
            {
                var policyOptions = (await _policyEnforcementRepository.GetPolicyInfo(maxOwnersPolicy.PolicyId)).Options as GroupOwnersPolicyOptions;
                if (policyOptions.NumberOfOwners < teamMembers.Count(x => x.Roles.Contains("owner")))
                {
                    throw new InvalidTeamException("Max number of owners policy check failed");
                }
            }

            // Only the first MinGroupOwners policy is applied. Example: a limit of 2 with 1 owner
            // throws.
            var minOwnersPolicy = template.MivaVexPolicies.FirstOrDefault(x => x.PolicyType == MivaVexPolicyType.MinGroupOwners);
            if (minOwnersPolicy != null)
            {
                var policyOptions = (await _policyEnforcementRepository.GetPolicyInfo(minOwnersPolicy.PolicyId)).Options as GroupOwnersPolicyOptions;
                if (policyOptions.NumberOfOwners > teamMembers.Count(x => x.Roles.Contains("owner")))
                {
                    throw new InvalidTeamException("Min number of owners policy check failed");
                }
            }

            return teamMembers;
        }

        private bool getIsPrivateProperty(MicrosoftTeamUserInput userInput, ResourceTemplate template)
        {
            var templateProxy = template.PropertyBag.GetProperty<bool>("privacy");
            // Block forces the template's privacy value; any other level lets the requester's
            // IsPrivate choice through.
            return templateProxy.RequesterPermissionLevel == RequesterPermissionLevelEnum.Block ? templateProxy.Value : userInput.IsPrivate;
        }

        private bool getShowInOutlookProperty(ResourceTemplate template)
        {
            var templateProxy = template.PropertyBag.GetProperty<bool>("showWorkspaceInOutlook");
            // Outlook visibility is taken only from the template; the requester has no say in it.
            return templateProxy.Value;
        }

        /// <summary>
        /// Applies the naming rule's prefix and suffix only when the root name does not already
        /// carry them. Example: root "Sales", prefix "PRJ-", suffix "-EU" gives "PRJ-Sales-EU".
        /// Root "PRJ-Sales" keeps a single prefix and becomes "PRJ-Sales-EU".
        /// </summary>
        private string generateTeamName(MicrosoftTeamUserInput userInput, ResourceTemplate template)
        {
            var finalTeamName = userInput.RootName;
            if (template.NamingRule != null)
            {
                if (!string.IsNullOrEmpty(template.NamingRule.Prefix) && !finalTeamName.StartsWith(template.NamingRule.Prefix))
                {
                    finalTeamName = template.NamingRule.Prefix + finalTeamName;
                }

                if (!string.IsNullOrEmpty(template.NamingRule.Suffix) && !finalTeamName.EndsWith(template.NamingRule.Suffix))
                {
                    finalTeamName = finalTeamName + template.NamingRule.Suffix;
                }
            }

            return finalTeamName;
        }
    }
}
