/*
 * Team member entry that adds nothing to TeamUserInfoDto.
 */
namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetResourceProvisionRequestDetails.ProvisionObject
{
    public class TeamMemberDto : TeamUserInfoDto
    {
    }
}
