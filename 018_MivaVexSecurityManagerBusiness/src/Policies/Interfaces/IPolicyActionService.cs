/*
 * Contract for the actions a user can take on a policy violation. Each method receives the acting
 * principal with the action DTO, and voting uses its own orphaned-policy vote DTO.
 */
using System.Security.Principal;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Policies.Actions;

namespace MivaVex.SecurityManager.Business.Policies.Interfaces
{
    public interface IPolicyActionService
    {
        Task CheckIfPolicyCompliantAndComplete(IPrincipal currentUser, PolicyBaseActionDTO actionInfo);
        Task IgnorePolicyViolation(IPrincipal currentUser, PolicyBaseActionDTO actionInfo);
        Task StayGroupOwner(IPrincipal currentUser, PolicyBaseActionDTO actionInfo);
        Task VoteOrphanedGroupsAndTeams(IPrincipal currentUser, OrphanedPolicyVoteActionDTO actionInfo);
    }
}
