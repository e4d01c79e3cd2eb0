/*
 * Policy kinds without explicit values, so they number 0 to 4 in declaration order.
 */
namespace MivaVex.Point.Provisioning.Domain.ResourceTemplates;

public enum MivaVexPolicyType
{
    MinGroupOwners,
    MaxGroupOwners,
    ExternalUsersExpiration,
    OrphanedGroupsAndTeams,
    PermissionsReview
}
