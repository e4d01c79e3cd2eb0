/*
 * Contract that asynchronously builds a MicrosoftTeam value from the requester's team input
 * combined with a resource template.
 */
using MivaVex.Point.Provisioning.Domain.ResourceTemplates;
using MivaVex.Point.Provisioning.Domain.ValueObjects.MicrosoftTeams;

namespace MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;

public interface IProvisionObjectFactory
{
    public Task<MicrosoftTeam> GenerateMicrosoftTeam(MicrosoftTeamUserInput userInput, ResourceTemplate template);
}
