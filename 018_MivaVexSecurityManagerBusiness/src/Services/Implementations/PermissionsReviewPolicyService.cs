/*
 * Manages permissions review policies for a tenant by handing storage work to a policy repository.
 * After edits that affect timing, it asks the permissions review task manager to rebuild the
 * review schedule. Policy create, update, delete and state changes, plus reviewer toggles, go
 * through one shared wrapper. That wrapper signals start and finish on a progress notifier, and it
 * logs exceptions instead of rethrowing them. Read methods pick the policies due on a date, map
 * policy ids to sites, flatten reviewers per site, and combine options, policies, site assignments
 * and principal records into a summary of counts and top-three lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.DTO.Tasks.Policy;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Tasks.TaskManager;
using MivaVex.SecurityManager.Business.Tasks.TaskManager.ManagerImplementations;
using Task = System.Threading.Tasks.Task;

namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    /// <summary>
    /// Holds only the four dependencies set in the constructor, so calls share no mutable state of
    /// their own.
    /// </summary>
    public class PermissionsReviewPolicyService : IPermissionsReviewPolicyService
    {
        private readonly IPermissionsReviewPolicyRepository _permissionsReviewPolicyRepository;
        private readonly ITaskManagerFactory _taskManagerFactory;
        private readonly IPrincipalRepository _principalRepository;
        private readonly IPointRolesService _pointRolesService;

        public PermissionsReviewPolicyService(IPermissionsReviewPolicyRepository permissionsReviewPolicyRepository,
            ITaskManagerFactory taskManagerFactory, IPrincipalRepository principalRepository, IPointRolesService pointRolesService)
        {
            _permissionsReviewPolicyRepository = permissionsReviewPolicyRepository;
            _taskManagerFactory = taskManagerFactory;
            _principalRepository = principalRepository;
            _pointRolesService = pointRolesService;
        }

        public async Task CreateNewPermissionsReviewPolicy(CreateEditPolicyActionDto createEditPolicyActionData, IProgressNotifier progressNotifier)
        {
            // Passes true for recalculateSchedule so the tenant's schedule is rebuilt after the
            // insert. A failure in either step reaches the caller only as a Warning state on the
            // notifier, never as an exception.
            await executeAction(async a => await _permissionsReviewPolicyRepository.InsertPolicy(a), createEditPolicyActionData, progressNotifier, true, createEditPolicyActionData.TenantId);
        }

        public async Task UpdatePermissionsReviewPolicy(CreateEditPolicyActionDto createEditPolicyActionData, IProgressNotifier progressNotifier)
        {
            await executeAction(async a => await _permissionsReviewPolicyRepository.UpdatePolicy(a), createEditPolicyActionData, progressNotifier, true, createEditPolicyActionData.TenantId);
        }

        public async Task ApplyPermissionsReviewPolicyOnSite(List<int> siteIds, int policyId)
        {
            // Unlike the edit methods, site apply and remove skip the notifier and the schedule
            // rebuild, and any repository exception reaches the caller.
            await _permissionsReviewPolicyRepository.ApplyPermissionsReviewPolicyOnSite(siteIds, policyId);
        }

        public async Task RemovePermissionsReviewPolicyOnSite(List<int> siteIds)
        {
            await _permissionsReviewPolicyRepository.RemovePermissionsReviewPolicyOnSite(siteIds);
        }

        public async Task DeletePermissionsReviewPolicies(DeletePolicyActionDto deletePolicyActionDto, IProgressNotifier progressNotifier)
        {
            await executeAction(async a => await _permissionsReviewPolicyRepository.DeletePolicies(a), deletePolicyActionDto, progressNotifier, true, deletePolicyActionDto.TenantId);
        }

        public async Task SetPermissionsReviewPoliciesState(ChangePoliciesStateDTO changePoliciesStateDTO,
            IProgressNotifier progressNotifier)
        {
            await executeAction(async a => await _permissionsReviewPolicyRepository.SetPermissionsReviewPoliciesState(a), changePoliciesStateDTO,
                progressNotifier, true, changePoliciesStateDTO.TenantId);
        }

        public async Task DisableUsersAsReviewersOnSite(ChangeUsersAsReviewersActionDTO usersOnSite, IProgressNotifier progressNotifier)
        {
            // Passes false and omits tenantId, so tenantId defaults to -1; that value goes unused
            // because the schedule step is skipped.
            await executeAction(async a => await _permissionsReviewPolicyRepository.DisableUsersAsReviewersOnSite(a), usersOnSite, progressNotifier, false);
        }

        public async Task EnableUsersAsReviewersOnSite(ChangeUsersAsReviewersActionDTO usersOnSite, IProgressNotifier progressNotifier)
        {
            await executeAction(async a => await _permissionsReviewPolicyRepository.EnableUsersAsReviewersOnSite(a), usersOnSite, progressNotifier, false);
        }

        public async Task DisableAllPermissionReviewPoliciesStates(int tenantId, int modifiedByPrincipalId)
        {
            // Every policy of the tenant is set to disabled before the schedule is rebuilt.
            // Exceptions are not caught here, unlike in executeAction.
            await _permissionsReviewPolicyRepository.SetAllPermissionReviewPoliciesStates(tenantId, false, modifiedByPrincipalId);
            await ensurePermissionsReviewSchedule(tenantId);
        }

        public async Task<IEnumerable<PermissionsReviewPoliciesDTO>> GetPoliciesToTriggerOnDate(int tenantId, DateTime dateUtc)
        {
            // Only enabled policies that have a next review date can be returned.
            var enabledPolicyNextReview = (await _permissionsReviewPolicyRepository
                .GetPermissionsReviewPolicies(tenantId))
                .Where(p => p.IsEnabled)
                .Where(p => p.NextReviewUTC.HasValue);

            // The filter is deferred, so the comparison with dateUtc runs when the caller
            // enumerates the result.
            return enabledPolicyNextReview.Where(p => DateTimeUtils.IsSameDate(DateTimeUtils.AddWorkDays(p.NextReviewUTC.Value, 0), dateUtc));
        }

        public async Task<IEnumerable<int>> GetSitesWithAssignedPolicies(int tenantId, IEnumerable<int> policyIds)
        {
            // The set gives constant-time lookups, and duplicate ids in policyIds collapse into
            // one entry.
            var policyIdsLookup = new HashSet<int>(policyIds);
            // Sites without a policy are dropped. For example, with policyIds {3} and sites (10,
            // policy 3), (11, no policy) and (12, policy 5), only 10 is returned.
            return (await _permissionsReviewPolicyRepository.GetPermissionsReviewSitesAndPolicies(tenantId))
                .Where(site => site.PolicyId.HasValue && policyIdsLookup.Contains(site.PolicyId.Value))
                .Select(site => site.DatabaseId);
        }

        public async Task SaveTriggeredPolicies(int reviewId, IEnumerable<int> policyIds)
        {
            await _permissionsReviewPolicyRepository.SaveTriggeredPolicies(reviewId, policyIds);
        }

        private async Task executeAction<T>(Func<T, Task> action, T arguments, IProgressNotifier progressNotifier,
            bool recalculateSchedule, int tenantId = -1)
        {
            // Called before the try block, and the catch swallows every exception, so
            // OnJobFinished below is always reached once the job has started.
            progressNotifier.OnJobStarted();

            bool hadErrors = false;

            try
            {
                await action(arguments);

                // The schedule is rebuilt only if the action completed, because an exception in
                // the action jumps straight to the catch.
                if (recalculateSchedule)
                {
                    await ensurePermissionsReviewSchedule(tenantId);
                }
            }
            catch (Exception ex)
            {
                hadErrors = true;
                // The exception is logged and not rethrown, so callers see a finished job with
                // Warning instead of Success.
                LogManager.WriteException(ex);
            }

            progressNotifier.OnJobFinished(null, hadErrors ? ProgressActionStateEnum.Warning : ProgressActionStateEnum.Success);
        }

        private async Task ensurePermissionsReviewSchedule(int tenantId)
        {
            // The factory result is cast explicitly; if it is not a PermissionsReviewTaskManager,
            // the cast throws InvalidCastException.
            await ((PermissionsReviewTaskManager)_taskManagerFactory.GetTaskManager(TaskCategoryEnum.PermissionsReview)).EnsurePermissionReviewSchedule(tenantId);
        }

        public async Task<IEnumerable<PermissionsReviewPoliciesDTO>> GetPermissionsReviewPolicies(int tenantId)
        {
            return await _permissionsReviewPolicyRepository.GetPermissionsReviewPolicies(tenantId);
        }

        public async Task SetPermissionsReviewOptions(PermissionsReviewOptionsDTO permissionsReviewOptionsDTO, int tenantId)
        {
            await _permissionsReviewPolicyRepository.SetPermissionsReviewOptions(permissionsReviewOptionsDTO, tenantId);
        }

        public async Task<IEnumerable<PermissionsReviewReviewersDTO>> GetPermissionsReviewReviewersFlattened(int tenantId)
        {
            var sitesWithPolicies = await _permissionsReviewPolicyRepository.GetSitesWithPolicy(tenantId, true);

            // The role values are cast to int further down, as the repository query expects.
            var enabledRoles = _pointRolesService.GetRolesWithAccessForPointCollaborators(null);

            var reviewers = await _permissionsReviewPolicyRepository.GetAllPermissionReviewers(tenantId, sitesWithPolicies.Select(x => x.DatabaseId), enabledRoles.Cast<int>());

            // Returns one row per reviewer and site pair, so a principal who reviews several sites
            // appears several times.
            return reviewers
                .Where(x => x.EnabledByPolicy && !x.IsBlacklisted)
                .Select(x => new PermissionsReviewReviewersDTO()
                {
                    PrincipalID = x.PrincipalId,
                    SiteID = x.ConnectedSiteID
                });
        }

        public async Task<PermissionsReviewSummaryDTO> GetPermissionsReviewSettingsSummary(int tenantId)
        {
            var options = await _permissionsReviewPolicyRepository.GetPermissionsReviewOptions(tenantId);
            var policies = await _permissionsReviewPolicyRepository.GetPermissionsReviewPolicies(tenantId);
            var connectedSitesPolicies = await _permissionsReviewPolicyRepository.GetPermissionsReviewSitesAndPolicies(tenantId);
            // Only sites with an assigned and enabled policy count toward every figure below.
            var sitesWithPolicies = connectedSitesPolicies.Where(x => x.PolicyId.HasValue && x.PolicyIsEnabled).ToList();

            // Groups by the id and name pair, so PoliciesCount is the number of distinct policies
            // in use on those sites, not the number defined.
            var policyGroups = sitesWithPolicies.GroupBy(x => new { x.PolicyId, x.PolicyName }, (k, grp) => new
            {
                PolicyName = k.PolicyName, Count = grp.Count()
            }).ToList();

            // Keeps the three policies on the most sites. For example, sites A and B on P1 and C
            // on P2 give P1 = 2 and P2 = 1. The sort is stable, so ties keep their grouping order.
            var policyCounts = policyGroups.OrderByDescending(x => x.Count).Take(3).Select(x => new PermissionsReviewSummaryRowData()
            {
                Name = x.PolicyName, Count = x.Count
            }).ToList();

            // Site types go through IgnoreYammer before grouping and are ordered by enum value;
            // each row's Name comes from the type's description.
            var policyBySiteType = sitesWithPolicies.GroupBy(x => x.SiteType.IgnoreYammer(), (siteType, grp) => new
            {
                SiteType = siteType, Count = grp.Count()
            }).OrderBy(x => x.SiteType).Select(x => new PermissionsReviewSummaryRowData()
            {
                Name = x.SiteType.GetDescription(), Count = x.Count, SiteType = x.SiteType
            }).ToList();

            // Reuses the flattened reviewer query, so blacklisted reviewers and reviewers not
            // enabled by policy are already gone.
            var reviewers = (await GetPermissionsReviewReviewersFlattened(tenantId)).ToList();

            var allReviewers = await _principalRepository.GetAllPrincipals(tenantId, reviewers.Select(x => x.PrincipalID).Distinct().ToList());
            // ToDictionary throws if the repository returns the same PrincipalID twice.
            var principalInfos = allReviewers.ToDictionary(x => x.PrincipalID);

            // Drops rows whose principal is missing, deleted or disabled; a null AccountEnabled
            // counts as enabled.
            reviewers = reviewers.Where(x =>
                principalInfos.ContainsKey(x.PrincipalID) &&
                !principalInfos[x.PrincipalID].IsDeleted &&
                principalInfos[x.PrincipalID].AccountEnabled.GetValueOrDefault(true)).ToList();

            // Counts sites per principal. Taking the id from the first row gives the same value as
            // the group key.
            var uniqueReviewers = reviewers.GroupBy(x => x.PrincipalID, (principalId, grp) => new
            {
                PrincipalId = grp.First().PrincipalID, Count = grp.Count()
            }).ToList();

            var reviewerCounts = uniqueReviewers.OrderByDescending(x => x.Count).Take(3).Select(x =>
            {
                // The lookup always finds an entry because rows without a dictionary entry were
                // removed above.
                var principalInfo = principalInfos[x.PrincipalId];

                return new PermissionsReviewSummaryRowData()
                {
                    Name = principalInfo.DisplayName, Count = x.Count,
                    PrincipalType = principalInfo.PrincipalType, IsDeleted = principalInfo.IsDeleted,
                    IsExternalUser = principalInfo.ExternalUser, SignInEnabled = principalInfo.AccountEnabled
                };
            }).ToList();

            // Gives "None" for a null or non-positive default id. Otherwise First throws
            // InvalidOperationException when no loaded policy has that id.
            var permissionsReviewSummaryDTO = new PermissionsReviewSummaryDTO()
            {
                DefaultPolicyName = options.SelectedDefaultPolicyId == null || options.SelectedDefaultPolicyId <= 0 ? "None" : policies.First(x => x.Id == options.SelectedDefaultPolicyId.Value).Name,
                StartReviewDate = options.StartDate,
                DaysToCompleteReview = options.WorkDays,
                Policies = policyCounts,
                PoliciesCount = policyGroups.Count,
                PoliciesApplied = policyBySiteType,
                PoliciesAppliedCount = sitesWithPolicies.Count,
                Reviewers = reviewerCounts,
                ReviewersCount = uniqueReviewers.Count,
                SendReminder = options.ShouldSendReminder
            };

            return permissionsReviewSummaryDTO;
        }

        public Task<PermissionsReviewPolicyConfigDTO> GetPolicyConfigForSite(int siteId)
        {
            // Returns the repository task directly without awaiting, so any exception surfaces
            // when the caller awaits.
            return _permissionsReviewPolicyRepository.GetPolicyConfigForSite(siteId);
        }

        public Task<IEnumerable<PermissionReviewSitePolicyDTO>> GetPermissionsReviewSitesAndPolicies(int tenantId)
        {
            return _permissionsReviewPolicyRepository.GetPermissionsReviewSitesAndPolicies(tenantId);
        }

        public Task<int?> GetDefaultPolicyId(int tenantId)
        {
            return _permissionsReviewPolicyRepository.GetDefaultPolicyId(tenantId);
        }

        public Task<PermissionsReviewOptionsDTO> GetPermissionsReviewOptions(int tenantId)
        {
            return _permissionsReviewPolicyRepository.GetPermissionsReviewOptions(tenantId);
        }

        public Task SetShouldSendReminder(int tenantId, bool shouldSendReminder)
        {
            return _permissionsReviewPolicyRepository.SetShouldSendReminder(tenantId, shouldSendReminder);
        }

        public Task SetReviewDurationInDays(int tenantId, int reviewDuration)
        {
            return _permissionsReviewPolicyRepository.SetReviewDurationInDays(tenantId, reviewDuration);
        }

        public Task SetDefaultPolicy(int tenantId, int? defaultPolicyId)
        {
            return _permissionsReviewPolicyRepository.SetDefaultPolicy(tenantId, defaultPolicyId);
        }
    }
}
