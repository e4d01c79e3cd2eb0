/*
 * Serves role-based security queries and changes for Point roles by passing storage work to the
 * security and principal repositories, while keeping one in-memory cache of each user's combined
 * base permissions. GetUserPermissions fills that cache lazily per user id. The hourly timer,
 * SetPointRoleStatus and RecalculatePointRoles all clear it, so a cached value can be stale until
 * the next clear. Membership queries split roles into two kinds. Site-level roles share one
 * principal set, filtered by the collaborator types from GetRolesWithAccessForPointCollaborators,
 * while global roles have their members fetched per role. The bulk assign and remove operations
 * report each principal through an IProgressNotifier and, once started, end by recalculating flat
 * role assignments, which also clears the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.Notifier.DTO.UserActions;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Services.Contracts;

namespace MivaVex.SecurityManager.Business.RoleBasedSecurity
{
    public class PointRolesService : IPointRolesService
    {
        private readonly ISecurityRepository _securityRepository;
        private readonly IPrincipalService _principalService;
        private readonly IPrincipalRepository _principalRepository;
        private readonly IGlobalOptionsService _globalOptionsService;
        /// <summary>
        /// Timer that empties _adminRoleLookup on a fixed interval; it is configured and started in
        /// the constructor.
        /// </summary>
        private readonly Timer _cacheReset;

        /// <summary>
        /// Cache from user id to the OR of that user's base permission flags, filled by
        /// GetUserPermissions. It is a concurrent dictionary because the timer's Elapsed handler
        /// clears it on a thread-pool thread while requests read and add entries.
        /// </summary>
        private readonly System.Collections.Concurrent.ConcurrentDictionary<int, PointRBSBasePermissionsEnum> _adminRoleLookup =
            new System.Collections.Concurrent.ConcurrentDictionary<int, PointRBSBasePermissionsEnum>();

        public PointRolesService(
            ISecurityRepository securityRepository, 
            IPrincipalService principalService,
            IPrincipalRepository principalRepository, 
            ITenantRepository tenantRepository, 
            IGlobalOptionsService globalOptionsService)
        {
            this._securityRepository = securityRepository;
            _principalService = principalService;
            _principalRepository = principalRepository;
            _globalOptionsService = globalOptionsService;

            _cacheReset = new Timer();
            _cacheReset.Interval = TimeSpan.FromHours(1).TotalMilliseconds;
            // AutoReset makes the one-hour interval repeat, so the cache is cleared every hour for
            // the life of this instance, on top of the clears after role changes.
            _cacheReset.AutoReset = true;
            _cacheReset.Elapsed += (_, __) => refreshCache();
            _cacheReset.Start();
        }

        /// <summary>
        /// Returns the user's combined base permissions, from the cache when present. On a miss the
        /// factory blocks on the repository call and ORs every returned flag; a user whose rows are
        /// Read and Edit gets Read | Edit, and no rows yields None. Under concurrent misses for the
        /// same id GetOrAdd may run the factory more than once, but only one result is stored.
        /// </summary>
        public PointRBSBasePermissionsEnum GetUserPermissions(UserDto user)
        {
            if (user == null)
            {
                return PointRBSBasePermissionsEnum.None;
            }

            //after list is cached it might not contain the newly granted permissions. Calculation is async so information might be outdated shortly after user is deleted/granted permissions.
            return _adminRoleLookup.GetOrAdd(user.Id, userId =>
            {
                var listOfPermissions = _securityRepository.GetPointUserPermissions(userId)
                    .GetAwaiter()
                    .GetResult();

                if (!listOfPermissions.Any())
                {
                    return PointRBSBasePermissionsEnum.None;
                }

                return listOfPermissions.Aggregate(
                    (PointRBSBasePermissionsEnum a, PointRBSBasePermissionsEnum b) => a | b);
            });
        }

        /// <summary>
        /// Builds, per role id, the PrincipalInfo list of its members. A null pointRoleIds is
        /// passed on to the role query as null rather than as an empty set.
        /// </summary>
        public async Task<Dictionary<int, List<PrincipalInfo>>> GetRoleMembers(List<int> pointRoleIds, int tenantId)
        {
            // Collaborator types used to select site-level members; passing null makes per-site
            // access count as granted.
            var enabledCollaboratorRoles = GetRolesWithAccessForPointCollaborators(null);

            //Get The Roles For Point
            var roles = await _securityRepository.GetPointRoles(pointRoleIds == null ? null : new HashSet<int>(pointRoleIds));

            // Role IDs that need individual member data
            var globalRoleIds = roles.Where(r => !r.IsSiteLevel).Select(r => r.Id);

            // Site Level Roles
            var siteLevelRoles = roles.Where(r => r.IsSiteLevel);

            // Maps role id to member principal ids, while allPrincipalIDs gathers their union so
            // that principal details are loaded with a single call.
            var membersIdsLookup = new Dictionary<int, List<int>>();
            var allPrincipalIDs = new HashSet<int>();

            //Site Level Collaborators
            if (siteLevelRoles.Any())
            {
                var siteLevelPrincipalIDs = new List<int>();
                // The site-level principal query runs once, and only if at least one site-level
                // role is enabled. If all of them are disabled, each site-level role maps to an
                // empty list.
                if (siteLevelRoles.Any(x => !x.IsDisabled))
                {
                    siteLevelPrincipalIDs = (await _securityRepository.GetPrincipalsInPointSiteRoles(tenantId, enabledCollaboratorRoles)).ToList();
                }

                foreach (var role in siteLevelRoles)
                {
                    // Every site-level role gets the same list instance. Dictionary.Add throws if
                    // a role id is already present.
                    membersIdsLookup.Add(role.Id, siteLevelPrincipalIDs);
                    allPrincipalIDs.AddRange(siteLevelPrincipalIDs);
                }
            }

            //Global Level Collaborators
            if (globalRoleIds.Any())
            {
                // Global-role memberships come back as rows grouped by PointRoleId. A global role
                // with no rows gets no entry here, so it is also absent from the result, unlike
                // GetRoleMembersCount, which reports 0 for it.
                var g2 = (await _securityRepository.GetPrincipalsInPointGlobalRoles(globalRoleIds, tenantId))
                    .GroupBy(g => g.PointRoleId);
                    
                foreach (var roleId in g2)
                {
                    var principalIDs = new List<int>(roleId.Select(x => x.PrincipalID));
                    membersIdsLookup.Add(roleId.Key, principalIDs);
                    allPrincipalIDs.AddRange(principalIDs);
                }
            }

            //Get people picker details for all collaborators
            var allPrincipalsList = await _principalService.GetAllPrincipals(tenantId, allPrincipalIDs.ToList());
            // ToDictionary throws if GetAllPrincipals returns two entries with the same
            // PrincipalID.
            var allPrincipalsLookup = allPrincipalsList.ToDictionary(x => x.PrincipalID);

            var _finalResult = new Dictionary<int, List<PrincipalInfo>>();

            foreach (var roleId in membersIdsLookup)
            {
                // Principal ids with no loaded details are dropped from the role's list rather
                // than causing a failure, so a role can list fewer members than it has ids.
                _finalResult[roleId.Key] = roleId.Value.Where(x => allPrincipalsLookup.ContainsKey(x)).Select(x => allPrincipalsLookup[x]).ToList();
            }

            return _finalResult;
        }

        /// <summary>
        /// Same site/global split as GetRoleMembers but returns counts only. Every requested global
        /// role appears, with 0 when the repository's count dictionary has no key for it.
        /// </summary>
        public async Task<Dictionary<int, int>> GetRoleMembersCount(List<int> pointRoleIds, int tenantId)
        {
            var enabledCollaboratorRoles = GetRolesWithAccessForPointCollaborators(null);

            //Get The Roles For Point
            var roles = await _securityRepository.GetPointRoles(pointRoleIds == null ? null : new HashSet<int>(pointRoleIds));

            // Role IDs that need individual member data
            var globalRoleIds = roles.Where(r => !r.IsSiteLevel).Select(r => r.Id);

            // Site Level Roles
            var siteLevelRoles = roles.Where(r => r.IsSiteLevel);

            var membersCountLookup = new Dictionary<int, int>();

            //Site Level Collaborators Count
            if (siteLevelRoles.Any())
            {
                int count = 0;
                if (siteLevelRoles.Any(x => !x.IsDisabled))
                {
                    // One count is shared by all site-level roles: three site-level roles and 12
                    // matching principals give three entries of 12. If all site-level roles are
                    // disabled, each gets 0.
                    count = await _securityRepository.GetPrincipalsInPointSiteRolesCount(tenantId, enabledCollaboratorRoles);
                }

                foreach (var role in siteLevelRoles)
                {
                    membersCountLookup.Add(role.Id, count);
                }
            }

            //Global Level Collaborators Count
            if (globalRoleIds.Any())
            {
                var groups = await _securityRepository.GetPrincipalsInPointGlobalRolesCount(globalRoleIds, tenantId);
                foreach (var roleId in globalRoleIds)
                {
                    if (groups.ContainsKey(roleId))
                        membersCountLookup.Add(roleId, groups[roleId]);
                    else
                        membersCountLookup.Add(roleId, 0);
                }
            }

            return membersCountLookup;
        }

        /// <summary>
        /// Groups the repository rows by PointRoleId into one list per role; a role with no member
        /// rows has no key in the result.
        /// </summary>
        public async Task<Dictionary<int, List<PrincipalInfo>>> GetRootPointRoleMembers(List<int> pointRoleIds, int tenantId)
        {
            var data = await _securityRepository.GetRootPointRoleMembers(pointRoleIds, tenantId);

            return data.GroupBy(m => m.PointRoleId)
                .ToDictionary(g => g.Key, g => g.Cast<PrincipalInfo>().ToList());
        }

        public Task<List<MivaVexPointRole>> GetPointRoles(HashSet<int> roleIds = null)
        {
            return _securityRepository.GetPointRoles(roleIds);
        }

        /// <summary>
        /// ORs all base permission flags stored for the role. An empty list yields None, which the
        /// Any check is needed for because Aggregate without a seed throws on an empty sequence.
        /// </summary>
        public async Task<PointRBSBasePermissionsEnum> GetBasePermissionsForPointRole(int pointRoleId)
        {
            var rtn = await _securityRepository.GetBasePermissionsForPointRole(pointRoleId);
            return rtn.Any() ? rtn.Aggregate((a, b) => a | b) : PointRBSBasePermissionsEnum.None;
        }

        /// <summary>
        /// Returns the collaborator types that count as having access. When HasPerSiteAccess is
        /// false the array is empty. With null permissions it defaults to true, so Collaborator is
        /// included, and FullControl is added only when the AllowFullControl option reads true.
        /// That option read blocks on its task.
        /// </summary>
        public CollaboratorTypeEnum[] GetRolesWithAccessForPointCollaborators(PointUserPermissionsBase userPermissions = null)
        {
            var rtn = new List<CollaboratorTypeEnum>();

            var perSiteAccess = userPermissions?.HasPerSiteAccess ?? true;

            if (perSiteAccess)
            {
                rtn.Add(CollaboratorTypeEnum.Collaborator);
            }

            if (perSiteAccess)
            {
                if (_globalOptionsService.GetOption_Bool(OptionIDEnum.AllowFullControl)
                    .GetAwaiter()
                    .GetResult())
                    rtn.Add(CollaboratorTypeEnum.FullControl);
            }

            return rtn.ToArray();
        }

        /// <summary>
        /// Returns an empty list without querying when no collaborator types are enabled.
        /// </summary>
        public Task<IEnumerable<CollaboratorInfo>> GetPointCollaborators(PointUserSitePermissions permissions)
        {
            var rolesToSelect = GetRolesWithAccessForPointCollaborators(null);

            if (!rolesToSelect.Any())
            {
                return Task.FromResult((IEnumerable<CollaboratorInfo>)new List<CollaboratorInfo>());
            }

            return _securityRepository.GetPointCollaborators(permissions, rolesToSelect);
        }

        public Task CalculateAndSetAdminDataForSite(int siteId)
        {
            return _securityRepository.CalculateAndSetAdminDataForSite(siteId);
        }

        public Task<int> CalculateExternalUsersOnSite(int siteId)
        {
            return _securityRepository.CalculateExternalUsersOnSite(siteId);
        }

        /// <summary>
        /// Clears the permission cache in finally, so it is dropped even when the status update
        /// throws.
        /// </summary>
        public async Task SetPointRoleStatus(int pointRoleId, bool isEnabled)
        {
            try
            {
                await _securityRepository.SetPointRoleStatus(pointRoleId, isEnabled);
            }
            finally
            {
                refreshCache();
            }
        }

        public async Task SetBasePermissionsForPointRole(int pointRoleId, PointRBSBasePermissionsEnum basePermissions)
        {
            // Splits the flag value into its single-bit enum members. For each defined member
            // present in basePermissions, e & (e - 1) is zero only for a power of two: 4 & 3 = 0
            // is kept, while 6 & 5 = 4 is dropped. Only the kept members are stored.
            var rtn = Enum.GetValues(basePermissions.GetType())
                .Cast<PointRBSBasePermissionsEnum>()
                .Where(e => basePermissions.HasFlag(e) && e != PointRBSBasePermissionsEnum.None)
                .Where(e => (e & (e - 1)) == 0); //need to ensure these are powers of 2(single flag). e.g Desired:Normal. No:Delete|Read|Edit

            await _securityRepository.SetBasePermissionsForPointRole(pointRoleId, rtn);
        }

        /// <summary>
        /// Returns the principal ids the repository reports as added; the progress overload
        /// compares these against the request.
        /// </summary>
        public Task<List<int>> AssignUsersToPointRole(int pointRoleId, IEnumerable<int> principalIds)
        {
            return _securityRepository.AddUsersToPointRole(pointRoleId, principalIds);
        }

        /// <summary>
        /// Bulk assignment with progress reporting. Empty input returns before the job is started
        /// and without recalculating roles.
        /// </summary>
        public async Task AssignUsersToPointRole(AssignUsersToPointRoleDTO assignUsersToRoleData, IProgressNotifier progressNotifier)
        {
            if (!assignUsersToRoleData.Users.Any())
            {
                return;
            }

            progressNotifier.OnJobStarted(new InitialEntityDTO(assignUsersToRoleData.Users.Count));

            try
            {
                try
                {
                    // Ensures the picker entries exist as principals. Entries that fail are kept
                    // apart in PrincipalsThatFailedToEnsure and are not passed to the role
                    // assignment.
                    var ensuredPrincipals =
                        await _principalService.EnsurePeoplePickerPrincipals(assignUsersToRoleData.TenantId, assignUsersToRoleData.Users);

                    var assignedUsers = await AssignUsersToPointRole((int)assignUsersToRoleData.Role, ensuredPrincipals.EnsuredPrincipals.Select(p => p.PrincipalID));

                    // The job is flagged with errors when any principal failed to ensure or the
                    // assigned count differs from the requested count, for example 5 requested and
                    // 4 assigned.
                    var someUsersNotAssigned = ensuredPrincipals.HasPrincipalsThatFailedToEnsure || assignUsersToRoleData.Users.Count != assignedUsers.Count;
                    var assignmentResult = new List<ChangePointRoleAssignmentResultDTO>();

                    // index numbers the result rows in creation order, ensured principals first
                    // and failed ones after, before the sort below reorders them.
                    var index = 0;

                    ensuredPrincipals.EnsuredPrincipals.ForEach(p =>
                    {
                        // An ensured principal missing from the repository's returned ids is
                        // reported as CompletedWithError.
                        var isAssigned = assignedUsers.Contains(p.PrincipalID);
                        assignmentResult.Add(new ChangePointRoleAssignmentResultDTO(p.PrincipalID, p.DisplayName, index++, p.PrincipalType, assignUsersToRoleData.Role, true)
                        {
                            LoadingStepStatus = isAssigned ? LoadingStepStatusEnum.Complete : LoadingStepStatusEnum.CompletedWithError
                        });
                    });

                    if (someUsersNotAssigned)
                    {
                        ensuredPrincipals.PrincipalsThatFailedToEnsure.ForEach(p =>
                        {
                            // Principals that could not be ensured are reported with id -1 and
                            // FailedToEnsure set.
                            assignmentResult.Add(new ChangePointRoleAssignmentResultDTO(-1, p.DisplayName, index++, p.PrincipalType,
                                assignUsersToRoleData.Role, true)
                            {
                                LoadingStepStatus = LoadingStepStatusEnum.CompletedWithError,
                                FailedToEnsure = true
                            });
                        });
                    }

                    // Rows are sent to the notifier ordered by status enum value, then by display
                    // name.
                    assignmentResult
                        .OrderBy(p => p.LoadingStepStatus)
                        .ThenBy(p => p.DisplayName)
                        .ForEach(progressNotifier.OnJobUpdated);

                    progressNotifier.OnJobFinished(null,
                        someUsersNotAssigned ? ProgressActionStateEnum.CompletedWithErrors : ProgressActionStateEnum.Complete);
                }
                catch (Exception ex)
                {
                    // Any exception ends the job with Error instead of propagating, and the outer
                    // finally still recalculates.
                    LogManager.WriteException(ex, "Error while assigning access to Point role.");
                    progressNotifier.OnJobFinished(null, ProgressActionStateEnum.Error);
                }
            }
            finally
            {
                // Runs after both success and failure, so flat assignments and the permission
                // cache reflect whatever changes were made.
                await RecalculatePointRoles();
            }
        }

        /// <summary>
        /// Uses the same progress pattern as the assignment overload. Each principal's success is
        /// whether its id is in the list the removal returns.
        /// </summary>
        public async Task RemoveAccessFromPointRole(RemoveAccessFromPointRoleDTO removeAccessData, IProgressNotifier progressNotifier,
            IPointSecurityContext pointSecurityContext)
        {

            if (!removeAccessData.UsersToLoseAccessDatabaseIds.Any())
            {
                return;
            }

            progressNotifier.OnJobStarted(new InitialEntityDTO(removeAccessData.UsersToLoseAccessDatabaseIds.Count));
            try
            {
                try
                {
                    var removedUsers = await removeAccessFromPointRole((int)removeAccessData.Role, removeAccessData.TenantId,
                        removeAccessData.UsersToLoseAccessDatabaseIds, pointSecurityContext);
                    // Differing counts, for example 3 requested and 2 removed, mark the job
                    // CompletedWithErrors.
                    var someUsersNotRemoved = removedUsers.Count != removeAccessData.UsersToLoseAccessDatabaseIds.Count;

                    var index = 0;

                    ((await _principalRepository.GetAllPrincipals(removeAccessData.TenantId, removeAccessData.UsersToLoseAccessDatabaseIds))
                            .Select(user =>
                            {
                                // Rows are built from the principals the repository returns for
                                // the requested ids, so a requested id it does not return gets no
                                // row.
                                return new ChangePointRoleAssignmentResultDTO(user.PrincipalID, user.DisplayName, index++, user.PrincipalType,
                                    removeAccessData.Role, false)
                                {
                                    LoadingStepStatus = removedUsers.Contains(user.PrincipalID) ? LoadingStepStatusEnum.Complete : LoadingStepStatusEnum.CompletedWithError
                                };
                            })
                            .OrderBy(p => p.LoadingStepStatus)
                            .ThenBy(p => p.DisplayName))
                        .ForEach(progressNotifier.OnJobUpdated);

                    progressNotifier.OnJobFinished(null,
                        someUsersNotRemoved ? ProgressActionStateEnum.CompletedWithErrors : ProgressActionStateEnum.Complete);
                }
                catch (Exception ex)
                {
                    LogManager.WriteException(ex, "Error while removing access from Point role.");
                    progressNotifier.OnJobFinished(null, ProgressActionStateEnum.Error);
                }
            }
            finally
            {
                // Recalculates after success or failure so stored assignments and the cache follow
                // any removals made.
                await RecalculatePointRoles();
            }
        }

        /// <summary>
        /// CalculateFlatPointRoleAssignments rebuilds the stored assignments. ConfigureAwait(false)
        /// lets the continuation run on any thread, and the cache is cleared in finally even if the
        /// rebuild throws.
        /// </summary>
        public async Task RecalculatePointRoles()
        {
            try
            {
                await _securityRepository.CalculateFlatPointRoleAssignments()
                    .ConfigureAwait(false);
            }
            finally
            {
                refreshCache();
            }
        }

        /// <summary>
        /// Clearing makes the next GetUserPermissions call for each user reload from the
        /// repository.
        /// </summary>
        private void refreshCache()
        {
            _adminRoleLookup.Clear();
        }

        /// <summary>
        /// Removes principals from the role and returns the ids the repository reports as removed.
        /// For role id 1 it fetches ids through GetRootRoleIdsWhereUserIsMember for the current
        /// user. If every returned id is in the removal list, the first one is taken out of the
        /// list and a warning is logged, so that entry is kept.
        /// </summary>
        private async Task<List<int>> removeAccessFromPointRole(int pointRoleId, int tenantId, List<int> principalIds,
            IPointSecurityContext pointSecurityContext)
        {
            if (!principalIds.Any())
            {
                return new List<int>();
            }

            // Copied with ToList so the Remove below does not change the caller's list.
            var userIdsToLoseAccess = principalIds.ToList();

            if (pointRoleId == 1)
            {
                var user = pointSecurityContext.GetUser(tenantId);
                var rootRolesWhereUserMember = (await _securityRepository.GetRootRoleIdsWhereUserIsMember(pointRoleId, user.Id))
                    .ToList();

                if (rootRolesWhereUserMember.Any())
                {
                    if (rootRolesWhereUserMember.All(userIdsToLoseAccess.Contains))
                    {
                        userIdsToLoseAccess.Remove(rootRolesWhereUserMember.FirstOrDefault());
                        LogManager.WriteWarning("Deleting all the specified role assignments would result in the current user losing access to the app, so one role assignment will be omitted from deletion");
                    }
                }
            }

            // Can be empty here when the only requested id was the one kept above.
            if (userIdsToLoseAccess.Count == 0)
            {
                return new List<int>();
            }

            var removedIdList = await _securityRepository.RemoveAccessFromPointRole(pointRoleId, userIdsToLoseAccess);

            return removedIdList;
        }
    }
}
