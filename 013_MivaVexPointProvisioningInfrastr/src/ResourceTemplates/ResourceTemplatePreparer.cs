/*
 * Builds a ready-to-display team draft from a resource template on behalf of the current user.
 * Only MicrosoftTeam templates are handled, and every other resource type yields null. For a team,
 * owner and member GUID lists are built from the template's property bag. The requester can be
 * added to either list, and so can their manager, or a fallback list when the requester has no
 * manager. The lists are deduplicated, members who are also owners are dropped, and then all GUIDs
 * are resolved to display details in one batch lookup through the principal repository.
 */
namespace MivaVex.Point.Provisioning.Infrastructure.ResourceTemplates
{
    using Application.ResourceProvisionRequests.GetResourceProvisionRequestDetails.ProvisionObject;
    using Application.ResourceTemplate;
    using Application.ResourceTemplate.GetResourceTemplateDetails;
    using Application.ResourceTemplate.GetResourceTemplateDetails.PreparedObjects;
    using Domain.ResourceTemplates;
    using Newtonsoft.Json.Linq;
    using SecurityManager.Base.Interfaces.Repositories;
    using SecurityManager.Base.RepositoryDataTypes.Principal;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    internal class ResourceTemplatePreparer : IResourceTemplatePreparer
    {
        private readonly IPrincipalRepository _principalRepository;

        public ResourceTemplatePreparer(IPrincipalRepository principalRepository)
        {
            _principalRepository = principalRepository;
        }

        public async Task<PreparedObjectDto> GeneratePreparedObjectFromTemplate(ResourceTemplate template, int currentUserId)
        {
            switch (template.ResourceType)
            {
                case Domain.ResourceProvisionRequests.ResourceProvisionTypeEnum.MicrosoftTeam:
                    return await prepareMicrosoftTeam(template, currentUserId);
            }

            // Callers receive null for any resource type other than MicrosoftTeam and must handle
            // it.
            return null;
        }

        private async Task<PreparedMicrosoftTeamDto> prepareMicrosoftTeam(ResourceTemplate template, int currentUserId)
        {
            // The requester is fetched first because their Id and ManagerGuid may be added to both
            // the owner and member lists.
            var userDetails =
                await _principalRepository.GetUserDetailsDataAsync(currentUserId, CancellationToken.None);

            var teamTemplateOwners = new List<Guid>();
            // The "owners" property must hold a JSON array whose items convert to GUIDs.
            teamTemplateOwners.AddRange(template.PropertyBag
                .GetProperty<JArray>("owners").Value.ToObject<List<Guid>>());
            if (template.PropertyBag.GetProperty<bool>("includeRequesterAsOwner").Value)
            {
                teamTemplateOwners.Add(userDetails.Id.Value);
            }

            if (template.PropertyBag.GetProperty<bool>("includeManagerOfRequesterAsOwner")
                .Value)
            {
                // The manager and the fallback are alternatives: the fallback list is used only
                // when the requester has no manager.
                if (userDetails.ManagerGuid.HasValue)
                {
                    teamTemplateOwners.Add(userDetails.ManagerGuid.Value);
                }
                else
                {
                    teamTemplateOwners.AddRange(template.PropertyBag
                        .GetProperty<JArray>("managerOfRequesterAsOwnerFallback").Value
                        .ToObject<List<Guid>>());
                }
            }

            // The requester can already be among the template's owners, for example owners [A]
            // with A as requester gives [A, A], which Distinct reduces to [A].
            teamTemplateOwners = teamTemplateOwners.Distinct().ToList();

            var teamTemplateMembers = new List<Guid>();
            teamTemplateMembers.AddRange(template.PropertyBag
                .GetProperty<JArray>("members").Value.ToObject<List<Guid>>());
            if (template.PropertyBag.GetProperty<bool>("includeRequesterAsMember").Value)
            {
                teamTemplateMembers.Add(userDetails.Id.Value);
            }

            if (template.PropertyBag.GetProperty<bool>("includeManagerOfRequesterAsMember")
                .Value)
            {
                if (userDetails.ManagerGuid.HasValue)
                {
                    teamTemplateMembers.Add(userDetails.ManagerGuid.Value);
                }
                else
                {
                    teamTemplateMembers.AddRange(template.PropertyBag
                        .GetProperty<JArray>("managerOfRequesterAsMemberFallback")
                        .Value.ToObject<List<Guid>>());
                }
            }

            // Anyone who is already an owner is removed from the members. For example, owners {A,
            // B} and members {B, C} leave members {C}, so each person ends up in exactly one role.
            teamTemplateMembers = teamTemplateMembers.Distinct().Where(x => !teamTemplateOwners.Any(y => y == x))
                .ToList();

            var teamMembers = new List<Guid>();
            teamMembers.AddRange(teamTemplateMembers);
            teamMembers.AddRange(teamTemplateOwners);
            // All GUIDs are resolved in one repository call; the list has no repeats, because
            // owners and members are each deduplicated and are disjoint.
            var all = await _principalRepository.GetUsersDetailsByUserGuid(template.TenantId.Value, teamMembers,
                CancellationToken.None);

            // Keys are cast to Guid? to match the principal Id type. ToDictionary throws if the
            // result repeats an Id, and any requested GUID missing from the result makes the
            // indexers below throw KeyNotFoundException.
            var teamMemberDetails = all.ToDictionary(x => (Guid?)x.Id, y => y);

            var aggregatedTeam = new PreparedMicrosoftTeamDto()
            {
                Owners = teamTemplateOwners.Select(x =>
                {
                    // Owners keep the order of the assembled owner list.
                    var principal = teamMemberDetails[x];
                    return new TeamOwnerDto()
                    {
                        DisplayName = principal.DisplayName,
                        Id = principal.Id.Value,
                        PrincipalId = principal.PrincipalID
                    };
                }).ToList(),

                Members = teamTemplateMembers.Select(x =>
                {
                    var principal = teamMemberDetails[x];
                    return new TeamMemberDto()
                    {
                        DisplayName = principal.DisplayName,
                        Id = principal.Id.Value,
                        PrincipalId = principal.PrincipalID
                    };
                }).ToList(),
            };

            return aggregatedTeam;
        }
    }
}
