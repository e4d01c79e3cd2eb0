/*
 * Builds the member-vote tally for an orphaned group or team policy violation. The violation's
 * timeline is read through the policy violation service, and its Vote entries are grouped into one
 * row per VotingKey, each row collecting the display names of its voters. Votes for an existing
 * member are resolved against principals fetched in a single call, while votes for a new owner
 * carry their own person data. Archive and Delete rows are seeded up front so they appear even
 * with no votes, and the rows are returned ordered by Votes, highest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Policies.Flow;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels.PolicyReports;
using MivaVex.SecurityManager.Business.Policies.Interfaces;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.PolicyReports.OrphanedGroupsAndTeamsReports
{
    [ReportDescriptor(ReportTypeEnum.OrphanedTeamsGroups_PolicyVoteResults, "Member Votes")]
    public class OrphanedGroupsAndTeamsPolicyVoteResultsReport : ReportBase<OrphanedGroupsAndTeamsPolicyVoteResultsGridViewModel, IEnumerable<OrphanedGroupsAndTeamsPolicyVoteResultsGridViewModel>>
    {
        private readonly IPolicyViolationService _policyViolationService;
        private readonly IPrincipalService _principalService;

        /// <summary>
        /// Counter for synthetic DatabaseId values on new-owner rows. It starts at -100 and counts
        /// down (-100, -101, ...), and because it is instance state it keeps counting across loads
        /// on the same report object.
        /// </summary>
        private int _databaseIdsForNewOwners = -100;

        public OrphanedGroupsAndTeamsPolicyVoteResultsReport(ITenantRepository tenantRepository, IPolicyViolationService policyViolationService, IPrincipalService principalService) : base(tenantRepository)
        {
            ReportSettings.ControlType = ReportControlTypeEnum.List;
            _policyViolationService = policyViolationService;
            _principalService = principalService;
        }

        protected override async Task<IEnumerable<OrphanedGroupsAndTeamsPolicyVoteResultsGridViewModel>> loadDataInternal()
        {
            // Missing filter values default to 0.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var policyViolationId = _currentFilters.GetFilterValue<int>(BuiltinFilters.PolicyViolationFilter).FirstOrDefault();

            var violationDetails = await _policyViolationService.GetPolicyViolationTaskDetails(tenantId, policyViolationId, _securityContext);
            // If Timeline is null, the whole chain short-circuits to null and an empty sequence is
            // used instead. Cast throws if a Vote entry is not a PolicyViolationTimelineVoteDTO.
            var votingActions = violationDetails.Timeline
                ?.Where(t => t.Type == PolicyLogTypeEnum.Vote)
                .Cast<PolicyViolationTimelineVoteDTO>()
                ?? Enumerable.Empty<PolicyViolationTimelineVoteDTO>();

            // Only distinct existing-member ids are collected, so each principal is looked up
            // once.
            var idsOfExistingUsers = votingActions
                .Where(v => v.VoteForExistingMemberId.HasValue)
                .Select(v => v.VoteForExistingMemberId.Value)
                .Distinct()
                .ToList();

            // The principal service is skipped when no vote names an existing member.
            var principals = idsOfExistingUsers.Any()
                ? await _principalService.GetAllPrincipals(tenantId, idsOfExistingUsers)
                : new List<PrincipalInfo>();

            // ToDictionary requires distinct PrincipalID values; a repeated id would throw.
            var principalInfoMap = principals.ToDictionary(p => p.PrincipalID, p => p);

            var results = new Dictionary<VotingKey, OrphanedGroupsAndTeamsPolicyVoteResultsGridViewModel>()
            {
                [new VotingKey(OrphanedGroupsAndTeamsVoteActionTypeEnum.ArchiveResource)] = mapArchiveOrDeleteAction(OrphanedGroupsAndTeamsVoteActionTypeEnum.ArchiveResource),
                [new VotingKey(OrphanedGroupsAndTeamsVoteActionTypeEnum.DeleteResource)] = mapArchiveOrDeleteAction(OrphanedGroupsAndTeamsVoteActionTypeEnum.DeleteResource)
            };

            foreach (var voteForUser in votingActions)
            {
                var key = new VotingKey(voteForUser);

                // Only the first vote for a key creates its row; later votes with an equal key
                // just add their voter.
                if (!results.ContainsKey(key))
                {
                    // ConfirmAdmin votes point at an existing member; any other type is mapped as
                    // a new-owner vote.
                    var mappedVote = voteForUser.VoteType == OrphanedGroupsAndTeamsVoteActionTypeEnum.ConfirmAdmin ?
                        mapExistingMemberVote(voteForUser, principalInfoMap) : mapNewOwnerVote(voteForUser);

                    // A vote that cannot be mapped is dropped together with its voter name.
                    if (mappedVote == null)
                    {
                        continue;
                    }

                    results[key] = mappedVote;
                }

                results[key].VoterDisplayNames.Add(voteForUser.PrincipalDisplayName);

            }

            return results.Values.OrderByDescending(r => r.Votes);
        }

        /// <summary>
        /// Any action other than ArchiveResource gets the Delete Resource label.
        /// </summary>
        protected OrphanedGroupsAndTeamsPolicyVoteResultsGridViewModel mapArchiveOrDeleteAction(OrphanedGroupsAndTeamsVoteActionTypeEnum actionType)
        {
            return new OrphanedGroupsAndTeamsPolicyVoteResultsGridViewModel()
            {
                VoteType = actionType,
                Name = actionType == OrphanedGroupsAndTeamsVoteActionTypeEnum.ArchiveResource ? "Archive Resource" : "Delete Resource",
                EntityType = EntityTypeEnum.OrphanTeamGroupActionAdapter
            };
        }

        protected OrphanedGroupsAndTeamsPolicyVoteResultsGridViewModel mapExistingMemberVote(PolicyViolationTimelineVoteDTO voteDto, Dictionary<int, PrincipalInfo> principalInfoMap)
        {

            // Returns null when the vote names no member, or when the principal lookup did not
            // return that member.
            if (!voteDto.VoteForExistingMemberId.HasValue || !principalInfoMap.ContainsKey(voteDto.VoteForExistingMemberId.Value))
            {
                return null;
            }

            var existingPrincipal = principalInfoMap[voteDto.VoteForExistingMemberId.Value];

            return new OrphanedGroupsAndTeamsPolicyVoteResultsGridViewModel()
            {
                VoteType = voteDto.VoteType,
                DatabaseId = existingPrincipal.PrincipalID,
                Name = existingPrincipal.DisplayName,
                Email = existingPrincipal.Email,
                EntityType = EntityTypeEnum.User,
                IsExternalUser = existingPrincipal.ExternalUser,
                SignInEnabled = existingPrincipal.AccountEnabled,
                PrincipalType = PrincipalTypeEnum.User
            };
        }

        protected OrphanedGroupsAndTeamsPolicyVoteResultsGridViewModel mapNewOwnerVote(PolicyViolationTimelineVoteDTO voteDto)
        {
            // A vote without new-owner data yields no row.
            if (voteDto.VoteForNewOwner == null)
            {
                return null;
            }

            // PeoplePickerData keeps the whole new-owner object on the row alongside the
            // individual fields taken from it.
            return new OrphanedGroupsAndTeamsPolicyVoteResultsGridViewModel()
            {
                VoteType = voteDto.VoteType,
                DatabaseId = _databaseIdsForNewOwners--,
                Name = voteDto.VoteForNewOwner.DisplayName,
                Email = voteDto.VoteForNewOwner.Email,
                EntityType = EntityTypeEnum.User,
                IsExternalUser = voteDto.VoteForNewOwner.IsExternalUser,
                SignInEnabled = voteDto.VoteForNewOwner.SignInEnabled,
                PrincipalType = PrincipalTypeEnum.User,
                PeoplePickerData = voteDto.VoteForNewOwner
            };
        }
    }
}
