/*
 * Kinds of resource that can be provisioned; MicrosoftTeam, value 0, is the only member.
 */
namespace MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;

public enum ResourceProvisionTypeEnum
{
    MicrosoftTeam = 0
}
