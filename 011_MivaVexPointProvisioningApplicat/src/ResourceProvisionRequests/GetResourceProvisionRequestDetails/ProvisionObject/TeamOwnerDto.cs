/*
 * Team owner entry that adds nothing to TeamUserInfoDto.
 */
namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetResourceProvisionRequestDetails.ProvisionObject
{
    public class TeamOwnerDto :TeamUserInfoDto
    {
    }
}
