/*
 * Builds the group-membership view of a permissions review: for the first selected group it lists
 * current members the caller may see, flags those who joined since the previous review and appends
 * those who left. loadDataInternal reads tenant, site, group and review ids from the filters,
 * loads the group and its memberships, applies the site policy's guest-only scope, then pulls
 * successful membership-change audit events since the previous review. calculateNewAndDeletedUsers
 * nets those events per user into added and removed guid sets. Removed users are looked up by
 * guid, and mapRepositoryDataToViewModel turns both lists into rows sorted by name then username.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.DTO.Tasks.Policy;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.Tasks.Policies;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Audit.Query;
using MivaVex.SecurityManager.Business.Audit.Query.Model;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Tasks;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Business.Utilities.Extensions;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Tasks
{
    [ReportDescriptor(ReportTypeEnum.PermissionsReviewGroupMembershipReport, "Group Memberships", "", new ReportTagEnum[] { })]
    public class PermissionsReviewGroupMembershipReport : ReportBase<PermissionsReviewGroupMembershipViewModel, IEnumerable<PermissionsReviewGroupMembershipViewModel>>
    {
        private readonly IAuditService _auditService;
        private readonly IPrincipalRepository _principalRepository;
        private readonly ITaskRepository _taskRepository;
        private readonly IPermissionsReviewPolicyService _permissionsReviewPolicyService;
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;
        private readonly IMapper _mapper;

        // RealOperationName is compared against these without regard to case; only the two add
        // names count upward, and every other operation, whatever its text, counts as a removal in
        // calculateNewAndDeletedUsers.
        private const string REMOVE_MEMBER = "Remove member from group";
        private const string REMOVE_OWNER = "Remove owner from group";
        private const string ADD_MEMBER = "Add member to group";
        private const string ADD_OWNER = "Add owner to group";
        // The tenant repository goes to the base and is reached later through _tenantRepository to
        // resolve the tenant guid for the audit query.
        public PermissionsReviewGroupMembershipReport(
            ITenantRepository tenantRepository,
            IUnifiedGroupsRepository unifiedGroupsRepository,
            IAuditService auditService,
            IPrincipalRepository principalRepository,
            ITaskRepository taskRepository,
            IPermissionsReviewPolicyService permissionsReviewPolicyService,
            IMapper mapper) : base(tenantRepository)
        {
            _unifiedGroupsRepository = unifiedGroupsRepository;
            _auditService = auditService;
            _principalRepository = principalRepository;
            _taskRepository = taskRepository;
            _permissionsReviewPolicyService = permissionsReviewPolicyService;
            _mapper = mapper;
            ReportSettings.ControlType = ReportControlTypeEnum.PermissionsReviewTaskReport;
        }

        protected override async Task<IEnumerable<PermissionsReviewGroupMembershipViewModel>> loadDataInternal()
        {
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var siteId = _currentFilters.GetFilterValue<int>(BuiltinFilters.SiteCollectionsFilter).FirstOrDefault();
            // Only the first selected group drives group data, audit history and memberships.
            var groups = _currentFilters.GetFilterValue<int>(BuiltinFilters.GroupsFilter);
            var permissionsReviewId = _currentFilters.GetFilterValue<int>(BuiltinFilters.PermissionsReviewFilter).FirstOrDefault();
            var groupId = groups.FirstOrDefault();
            var tenantPermissions = _securityContext.GetGroupPermissions(tenantId);
            // Memberships are loaded only for the first selected group when it is permitted for the
            // caller in this tenant.
            var intersectedPermissions = tenantPermissions.IntersectWith(groups.Take(1).ToList());

            var groupData = await _unifiedGroupsRepository.GetUnifiedGroupByIdAsync(groupId, _cancellationToken);

            var repositoryData = (await _unifiedGroupsRepository
                .GetUnifiedGroupMembershipsAsync(tenantId, intersectedPermissions, _cancellationToken)).ToList();

            var policy = await _permissionsReviewPolicyService.GetPolicyConfigForSite(siteId);
            // The mask keeps only the internal and guest bits, so guest-only applies when guest is
            // set and internal is not: GuestMembers alone gives true, InternalMembers with
            // GuestMembers gives false, and a missing policy gives false.
            var externalUsersOnly = policy != null && (policy.ReviewScope & (ReviewScopeEnum.InternalMembers | ReviewScopeEnum.GuestMembers)) == ReviewScopeEnum.GuestMembers;
            if (externalUsersOnly)
            {
                repositoryData = repositoryData.Where(x => x.IsExternalUser).ToList();
            }

            var membershipChangeAuditData = await loadMembershipChangeAuditData(tenantId, groupId, permissionsReviewId);

            // Netting uses repositoryData after the guest-only filter, so a user dropped by that
            // filter counts as not currently a member.
            var (addedUsers, removedUsers) = calculateNewAndDeletedUsers(repositoryData, membershipChangeAuditData);

            // The same external-only filter applies to removed members, so internal users are
            // not listed as removed.
            var removedUsersDetails = (await _principalRepository
                .GetUsersDetailsByUserGuid(tenantId, removedUsers.ToList(), _cancellationToken))
                .Where(x => !externalUsersOnly || x.IsExternalUser);

            // Sorting runs after the concatenation, so removed users sit among current members by
            // name rather than at the end.
            var viewModel = mapRepositoryDataToViewModel(repositoryData, removedUsersDetails, addedUsers, groupData)
                .OrderBy(m => m.Name)
                .ThenBy(m => m.Username);

            return viewModel;
        }

        // Both Select calls are deferred, so the AutoMapper calls and AfterMap steps run when the
        // sorted result is enumerated, not here. Each row's AuditItem gets the site guid (null
        // when the group has no site), the group object id and the team audit guid, in that order.
        protected IEnumerable<PermissionsReviewGroupMembershipViewModel> mapRepositoryDataToViewModel(List<UnifiedGroupMembershipInfo> repositoryData, IEnumerable<UserInfo> removedUsersDetails, HashSet<Guid> addedUsersIds, UnifiedGroupData groupData)
        {
            var siteGuid = groupData.SiteGuid?.ToString();
            var groupGuid = groupData.GroupObjectID.ToString();
            var teamAuditGuid = groupData.AuditTeamGuid;

            var removedUsersViewModels = removedUsersDetails
                .Select(data => _mapper.Map<UserInfo, PermissionsReviewGroupMembershipViewModel>(
                    data, opt => opt.AfterMap((src, dest) =>
                    {
                        // Removed rows are given no actions or new-member flag here.
                        dest.IsRemovedMember = true;
                        dest.AuditItem.Add(siteGuid);
                        dest.AuditItem.Add(groupGuid);
                        dest.AuditItem.Add(teamAuditGuid);
                    })));

            return repositoryData
                .Select(data => _mapper.Map<UnifiedGroupMembershipInfo, PermissionsReviewGroupMembershipViewModel>(
                    data, opt => opt.AfterMap((src, dest) =>
                    {
                        dest.IsNewMember = addedUsersIds.Contains(src.UserGuid);
                        // Actions depend only on whether the member's role carries the External
                        // flag, combined with this report's type.
                        dest.Actions = ActionsHelper.GetActions(dest.RoleType.HasFlag(UnifiedGroupMemberTypeEnum.External), ReportType);
                        dest.AuditItem.Add(siteGuid);
                        dest.AuditItem.Add(groupGuid);
                        dest.AuditItem.Add(teamAuditGuid);
                    })))
                .Concat(removedUsersViewModels);
        }

        // Finds the previous review of the group's connected site for this review id and queries
        // membership-change audit events for the group from that review's ReviewPermissionsFrom up
        // to the current UTC time. Both .Value reads throw InvalidOperationException when the
        // group has no connected site or the review has no start date.
        private async Task<List<GroupMembershipChangedAuditData>> loadMembershipChangeAuditData(int tenantId, int groupId, int permissionsReviewId)
        {
            var groupInfo = await _unifiedGroupsRepository.GetUnifiedGroupByIdAsync(groupId, _cancellationToken);
            var tenantGuid = await _tenantRepository.GetTenantGuid(tenantId);

            var lastReview = await _taskRepository.GetLastPermissionsReviewForSite(groupInfo.ConnectedSiteCollectionID.Value, permissionsReviewId);

            DateFilterDTO dateFilter = new DateFilterDTO
            {
                SelectedDatePeriodEnum = DatePeriodEnum.Custom,
                From = lastReview.ReviewPermissionsFrom.Value,
                To = DateTime.UtcNow
            };

            var query = QueryDataMapper.MapGroupMembershipChangesParams(tenantGuid, dateFilter, new List<UnifiedGroupData> { groupInfo });
            return _auditService.GetAuditReportData<GroupMembershipChangedAuditData,
                BaseQueryableProperties>(query, _cancellationToken, null, false, FieldSelectorTypeEnum.FullData);
        }

        // Nets each user's audit events into a score: +1 per add member or add owner, -1 per
        // anything else. A negative score for someone not currently listed marks a removal; 2 or
        // more marks an addition; exactly 1 marks an addition only when the user is listed and
        // lacks either the owner or the member role. Example: add, remove, add gives 1, so a
        // current plain member is new, while one who is both owner and member is not; a score of 0
        // marks nothing.
        private (HashSet<Guid> addedUsers, HashSet<Guid> removedUsers) calculateNewAndDeletedUsers(List<UnifiedGroupMembershipInfo> currentGroupMemberships,
            List<GroupMembershipChangedAuditData> auditData)
        {
            // Empty guids are dropped; ToDictionary throws if the same user guid appears twice.
            var currentMemberships = currentGroupMemberships.Where(u => u.UserGuid != Guid.Empty)
                .ToDictionary(u => u.UserGuid);

            // Only successful events count; events sharing an Id are counted once, and the rest
            // are grouped by the user they targeted.
            var distinctAuditData = auditData.Where(a => a.IsSuccess)
                .DistinctBy(a => a.Id).GroupBy(a => a.TargetUserGuid);

            var addedUsers = new HashSet<Guid>();
            var removedUsers = new HashSet<Guid>();

            foreach (var user in distinctAuditData)
            {
                // Events with no target user cannot be tied to a membership and are ignored.
                if (!user.Key.HasValue)
                    continue;

                var membershipScore = 0;

                user.ForEach(ad =>
                {
                    if (string.Compare(ad.RealOperationName, ADD_MEMBER, StringComparison.OrdinalIgnoreCase) == 0 ||
                        string.Compare(ad.RealOperationName, ADD_OWNER, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        membershipScore++;
                    }
                    else
                    {
                        membershipScore--;
                    }
                });

                // A user with a negative score who is still listed is neither removed nor added.
                if (membershipScore < 0 && !currentMemberships.ContainsKey(user.Key.Value))
                {
                    removedUsers.Add(user.Key.Value);
                    continue;
                }

                // Added guids for users no longer listed have no effect, since the set is only
                // checked against current rows in mapRepositoryDataToViewModel.
                if (membershipScore >= 2)
                {
                    addedUsers.Add(user.Key.Value);
                    continue;
                }

                if (membershipScore == 1 && currentMemberships.TryGetValue(user.Key.Value, out var membership))
                {
                    if (!membership.IsOwner || !membership.IsMember)
                    {
                        addedUsers.Add(user.Key.Value);
                        continue;
                    }
                }
            }

            return (addedUsers, removedUsers);
        }
    }
}
