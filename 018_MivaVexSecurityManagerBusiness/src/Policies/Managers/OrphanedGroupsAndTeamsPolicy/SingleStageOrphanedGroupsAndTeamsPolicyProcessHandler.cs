/*
 * Assigns resolvers to orphaned groups in a process with a single step. The same set of resolver
 * principal ids, read once from the policy options for the tenant, is given to every detected
 * group, keyed by the group's site id. Each entry is marked as pending from the policy and flagged
 * so that the principals are emailed. Asking for a next step always throws, because the process
 * has exactly one step.
 */
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Business.Policies.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Policies.Managers.OrphanedGroupsAndTeamsPolicy
{
    public class SingleStageOrphanedGroupsAndTeamsPolicyProcessHandler : IOrphanedGroupsProcessHandler
    {
        private readonly TenantInfo _tenantInfo;
        private readonly Base.Policies.OrphanedGroupsAndTeamsPolicyOptions _policyOptions;
        private readonly IPolicyResolversService _policyResolversService;

        public SingleStageOrphanedGroupsAndTeamsPolicyProcessHandler(TenantInfo tenantInfo,
                                          Base.Policies.OrphanedGroupsAndTeamsPolicyOptions policyOptions,
                                          IPolicyResolversService policyResolversService
                                        )
        {
            _tenantInfo = tenantInfo;
            _policyOptions = policyOptions;
            _policyResolversService = policyResolversService;
        }

        /// <summary>
        /// For example, with three detected groups and resolvers {7, 9}, the result has three
        /// entries, each with PrincipalIds [7, 9]. An empty input dictionary gives an empty result,
        /// though the resolver lookup still runs.
        /// </summary>
        public async Task<Dictionary<int, HandledPolicyViolationInfo>> HandleDetectedPolicyViolations(Dictionary<int, OrphanedGroupPolicyViolationInfo> orphanedGroupPolicyViolationDictionary)
        {
            List<GroupThatViolatesOwnersCount> detectedOrphanedGroups = orphanedGroupPolicyViolationDictionary.Values.Select(x => x.GroupThatViolatesOwnersCount).ToList();
            
            // Resolvers are fetched once for all groups, since they depend only on the tenant and
            // the policy options and not on any single group.
            var resolvers = await _policyResolversService.GetPolicyViolationResolversIdsFromOptions(
                                                                                                _tenantInfo.DatabaseId,
                                                                                                _policyOptions,
                                                                                                new List<int>()
                                                                                            );

            Dictionary<int, HandledPolicyViolationInfo> resolversForOrphanedGroups = new Dictionary<int, HandledPolicyViolationInfo>();

            detectedOrphanedGroups.ForEach((x) =>
            {
                // Entries are keyed by site id, so two detected groups with the same SiteId make
                // Dictionary.Add throw an ArgumentException.
                resolversForOrphanedGroups.Add(x.SiteId, new HandledPolicyViolationInfo()
                {
                    PolicyViolationStatus = TaskStatusEnum.PendingFromPolicy,
                    PrincipalIds = resolvers.ToList(),
                    ShouldSendEmailToPrincipals = true
                });
            });

            return resolversForOrphanedGroups;
        }

        public Task<IEnumerable<int>> GetTaskResolversForNextStep(PolicyViolationInfo activePolicyViolation)
        {
            // Throws on every call: after the single initial step there is no later step to
            // resolve.
            throw new ArgumentOutOfRangeException("Single stage process has no next step after the initial one");
        }

        public int GetTotalNumberOfSteps()
        {
            return 1;
        }
    }
}
