/*
 * Holds one shared, read-only business rule that pairs a code with a message, for refusing a team
 * whose name is already taken or already requested.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests
{
    public static class BusinessRules
    {
        public static readonly BusinessRule CannotCreateTeamWithExistingName = new BusinessRule(
            "CannotCreateTeamWithExistingName",
            "Team with the same name already exists or is requested"
        );
    }
}
