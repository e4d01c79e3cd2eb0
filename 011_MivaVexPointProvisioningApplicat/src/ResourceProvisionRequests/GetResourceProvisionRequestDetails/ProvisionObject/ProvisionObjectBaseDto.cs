/*
 * Abstract base for provision details. KnownType lets data-contract serialization handle a
 * MicrosoftTeamDto.
 */
using System.Runtime.Serialization;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetResourceProvisionRequestDetails.ProvisionObject
{
    [KnownType(typeof(MicrosoftTeamDto))]
    public abstract class ProvisionObjectBaseDto
    {
    }
}
