/*
 * Assigns resolvers to orphaned groups in a two-step process. In the first step, each detected
 * group is given up to 20 of its own members as resolvers: members that are not deleted and not
 * external, most recent login first. Entries are keyed by the group's site id and marked pending
 * from the policy with email enabled. When the violation moves past step 1,
 * GetTaskResolversForNextStep takes the resolvers from the violation's policy options instead. Any
 * other step throws, so callers must not ask for a step beyond what GetTotalNumberOfSteps reports.
 */
using MivaVex.SecurityManager.Base.DTO.Reports;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Policies.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Policies.Managers.OrphanedGroupsAndTeamsPolicy
{
    public class TwoStageOrphanedGroupsAndTeamsPolicyProcessHandler : IOrphanedGroupsProcessHandler
    {
        private readonly TenantInfo _tenantInfo;
        private readonly IPrincipalRepository _principalRepository;
        private readonly IPolicyResolversService _policyResolversService;

        public TwoStageOrphanedGroupsAndTeamsPolicyProcessHandler(TenantInfo tenantInfo,
                                          IPrincipalRepository principalRepository,
                                          IPolicyResolversService policyResolversService
                                        )
        {
            _tenantInfo = tenantInfo;
            _principalRepository = principalRepository;
            _policyResolversService = policyResolversService;
        }

        public async Task<Dictionary<int, HandledPolicyViolationInfo>> HandleDetectedPolicyViolations(Dictionary<int, OrphanedGroupPolicyViolationInfo> orphanedGroupPolicyViolationDictionary)
        {
            List<GroupThatViolatesOwnersCount> detectedOrphanedGroups = orphanedGroupPolicyViolationDictionary.Values.Select(x => x.GroupThatViolatesOwnersCount).ToList();
            // This filter is passed as the hierarchy argument of the member query below.
            FilterValue<int> includeHierarchy = new FilterValue<int>()
            {
                1
            };

            // All detected groups' members are read in a single repository query, filtered by each
            // group's MembersPrincipalId, not with one query per group.
            var groupMembers = await _principalRepository.GetGroupMembers(_tenantInfo.DatabaseId,
                                                                          new FilterValue<int>(detectedOrphanedGroups.Select(g => g.MembersPrincipalId)),
                                                                          new FilterValue<int>() { 2 },
                                                                          includeHierarchy,
                                                                          CancellationToken.None,
                                                                          32);

            // Deleted and external members are dropped here, so they can never be chosen as
            // resolvers.
            var interestingGroupsMembers = groupMembers.Where(go => !go.IsDeleted && !go.ExternalUser);
            // Members are grouped by RootParentID, and the lookup is then indexed with a group's
            // MembersPrincipalId, so RootParentID has to carry the id of the group's members
            // principal for a member to be matched to its group.
            var groupMembersGroupedByMembersPrincipal = interestingGroupsMembers.ToLookup(go => go.RootParentID);

            Dictionary<int, HandledPolicyViolationInfo> resolversForOrphanedGroups = new Dictionary<int, HandledPolicyViolationInfo>();

            detectedOrphanedGroups.ForEach(group =>
            {
                // A lookup returns an empty sequence for a missing key, so a group with no
                // remaining members gets an empty resolver list and does not throw. For example,
                // with 25 qualifying members, only the 20 with the latest LastLoggedIn values are
                // kept.
                var resolversForGroup = groupMembersGroupedByMembersPrincipal[group.MembersPrincipalId]
                                                             .OrderByDescending(x => x.LastLoggedIn)
                                                             .Take(20)
                                                             .Select(x => x.PrincipalID)
                                                             .ToList(); // get only first 20 users with most recent logins

                // Keyed by site id, so two detected groups with the same SiteId make
                // Dictionary.Add throw an ArgumentException.
                resolversForOrphanedGroups.Add(group.SiteId, new HandledPolicyViolationInfo()
                {
                    PolicyViolationStatus = TaskStatusEnum.PendingFromPolicy,
                    PrincipalIds = resolversForGroup,
                    ShouldSendEmailToPrincipals = true
                });
            });

            return resolversForOrphanedGroups;
        }

        public Task<IEnumerable<int>> GetTaskResolversForNextStep(PolicyViolationInfo activePolicyViolation)
        {
            // The as cast yields null when the stored options are of another type, and that null
            // is then passed to the resolver service.
            OrphanedGroupsAndTeamsPolicyOptions orphanedGroupsAndTeamsPolicyOptions = activePolicyViolation.PolicyOptions as OrphanedGroupsAndTeamsPolicyOptions;

            // CurrentStep equal to 1 means the member-resolver step is in progress, so the next
            // step uses the resolvers configured in the policy options.
            if (activePolicyViolation.CurrentStep == 1)
            {
                return _policyResolversService.GetPolicyViolationResolversIdsFromOptions(
                                                                                    _tenantInfo.DatabaseId,
                                                                                    orphanedGroupsAndTeamsPolicyOptions,
                                                                                    new List<int>()
                                                                                );
            }
            else
            {
                // Any step other than 1 has no next step in this process and is rejected.
                throw new ArgumentOutOfRangeException($"Step {activePolicyViolation.CurrentStep} is too big for this orphaned groups resolving process");
            }
        }

        public int GetTotalNumberOfSteps()
        {
            // One step for group members and one for the resolvers from the policy options; this
            // must match the steps that GetTaskResolversForNextStep accepts.
            return 2;
        }
    }
}
