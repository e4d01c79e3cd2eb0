/*
 * Contract for handling orphaned groups and teams policy violations. It turns detected violations,
 * keyed by int, into handled results with the same key type. It also names the resolvers for the
 * next step of a multi-step process and reports how many steps there are.
 */
using MivaVex.SecurityManager.Base.Policies;
using OrphanedGroupsAndTeamsPolicy = MivaVex.SecurityManager.Business.Policies.Managers.OrphanedGroupsAndTeamsPolicy;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Policies.Interfaces
{
    public interface IOrphanedGroupsProcessHandler
    {
        Task<Dictionary<int, OrphanedGroupsAndTeamsPolicy.HandledPolicyViolationInfo>> HandleDetectedPolicyViolations(
            Dictionary<int, OrphanedGroupsAndTeamsPolicy.OrphanedGroupPolicyViolationInfo> orphanedGroupPolicyViolationDictionary);

        Task<IEnumerable<int>> GetTaskResolversForNextStep(PolicyViolationInfo activePolicyViolation);

        int GetTotalNumberOfSteps();
    }
}
