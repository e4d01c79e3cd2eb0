/*
 * Builds the JSON body that turns an existing group into a team. Both the template and the group
 * are bound by Graph beta-endpoint URLs under odata.bind keys, and the group id is the one
 * returned when the group was created.
 */
using Newtonsoft.Json;
using MivaVex.Point.Provisioning.Domain.ValueObjects.MicrosoftTeams;
using System;

namespace MivaVex.Point.Provisioning.Infrastructure.Clients
{
    internal class CreateTeamFromGroupRequest
    {
        [JsonProperty("template@odata.bind")]
        public string RequestTemplateId { get; private set; }
        [JsonProperty("group@odata.bind")]
        public string GroupId { get; private set; }

        public CreateTeamFromGroupRequest(MicrosoftTeam team, Guid groupId)
        {
            RequestTemplateId = $"https://graph.microsoft.com/beta/teamsTemplates('{team.TemplateId}')";
            GroupId = $"https://graph.microsoft.com/beta/groups('{groupId}')";
        }
    }
}
