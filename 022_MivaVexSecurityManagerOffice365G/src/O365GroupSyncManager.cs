using MivaVex.SecurityManager.Base.ApplicationTelemetry;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Office365GroupsWorker.Database;
using MivaVex.SecurityManager.Office365GroupsWorker.Model;
using MivaVex.SecurityManager.Office365GroupsWorker.Utils;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Office365GroupsWorker
{
    public class O365GroupSyncManager
    {
        #region Private fields

        /// <summary>
        /// The id of the tenant for which we are performing the sync operation.
        /// </summary>
        private readonly int _tenantId;
        /// <summary>
        /// The ids of the  unified groups to sync.
        /// </summary>
        private readonly  System.Collections.Generic.List<System.Guid> _groupIds;
        /// <summary>
        /// Service used to determine which principal (by principal name, site collection admin) to force sync.
        /// </summary>
        private readonly ISystemPrincipalsService _systemPrincipalsService;
        /// <summary>
        /// Microsoft graph loader used to load the group information.
        /// </summary>
        private IGroupGraphLoader _groupGraphLoader;
        /// <summary>
        /// Authentication context.
        /// </summary>
        private readonly IPointAuthenticationContext _pointAuthenticationContext;
        /// <summary>
        /// Application telemetry service.
        /// </summary>
        private readonly IApplicationTelemetryService _applicationTelemetryService;

        private readonly O365GroupSyncOperationData _syncOperationData;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for the sync operation object.
        /// </summary>
        /// <param name="tenantId">Tenant id.</param>
        /// <param name="groupIds">Ids of the groups to sync.</param>
        /// <param name="systemPrincipalsService">System principal service</param>
        /// <param name="pointAuthenticationContext">Authentication context</param>
        public O365GroupSyncManager(int tenantId, List<Guid> groupIds, ISystemPrincipalsService systemPrincipalsService, IPointAuthenticationContext pointAuthenticationContext, IApplicationTelemetryService applicationTelemetryService)
        {
            _tenantId = tenantId;
            _groupIds = groupIds;
            _systemPrincipalsService = systemPrincipalsService;
            _pointAuthenticationContext = pointAuthenticationContext;
            _applicationTelemetryService = applicationTelemetryService;

            // The loader is created from the authentication context, so the context has to be
            // assigned before this call.
            initializeLoaders();

            // The start time is taken after the loader is set up, so loader creation is not part
            // of StartTime.
            _syncOperationData = new O365GroupSyncOperationData(_tenantId, _groupIds, DateTime.UtcNow);
        }
        #endregion

        #region Init methods

        /// <summary>
        /// Method for initializing all group loaders.
        /// </summary>
        private void initializeLoaders()
        {
            _groupGraphLoader = GraphLoaderFactory.GetGraphLoader<IGroupGraphLoader>(_pointAuthenticationContext, true);
        }

        /// <summary>
        /// Method for fetching and saving group information to database.
        /// </summary>
        public async Task<UnifiedGroupFetchResult> FetchAndSaveGroupsAsync()
        {
            var totalStopwatch = Stopwatch.StartNew();

            var groupLoadResult = await _groupGraphLoader.GetOffice365WorkerGroupData(_groupIds);
            var loadedGroups = groupLoadResult.Groups;

            _syncOperationData.GroupFetchDurationInSeconds = groupLoadResult.GroupLoadStats.GroupFetchDuration;
            _syncOperationData.GroupMembersFetchDurationInSeconds = groupLoadResult.GroupLoadStats.GroupMembersFetchDuration;
            _syncOperationData.TeamsSettingsFetchDurationInSeconds = groupLoadResult.GroupLoadStats.TeamsSettingsFetchDuration;
            _syncOperationData.TeamsChannelFetchDurationInSeconds = groupLoadResult.GroupLoadStats.TeamsChannelFetchDuration;

            SqlHelper.EnsureGroupPrincipals(GroupWorkerUtils.EnumerateAllPrincipalsInGroups(loadedGroups), _tenantId);
            // Memberships and ownerships must be saved after EnsureGroupPrincipals, because it
            // ensures that every principal found in the loaded groups exists for the tenant before
            // any membership rows refer to those principals.
            var (groupsWithChangedMemberships, groupsWithChangedOwnerships) = saveMemberships(loadedGroups);
            saveTeamsAndChannels(loadedGroups);
            saveUnifiedGroupSettings(loadedGroups);
            saveSecurityGroupSettings(loadedGroups);
            int numOfUpdatedSecurityGroups = updateSecurityMemberships(loadedGroups);

            // This must run after the saves above so its duration is recorded before the total is
            // stopped and the telemetry event is sent.
            await fetchAndUpdateDeletedSecurityGroups(loadedGroups, groupLoadResult.NotFoundGroupIDs);

            totalStopwatch.Stop();
            _syncOperationData.DurationInSeconds = totalStopwatch.Elapsed.TotalSeconds;
            // The telemetry event is sent before the role recalculation, so time spent in
            // CalculateFlatPointRoleAssignments is never counted in DurationInSeconds.
            _applicationTelemetryService.TrackEvent(_syncOperationData.ToTelemetryEvent());

            // Role assignments are recalculated only when member sets, owner sets or security
            // group memberships actually changed. A sync with no changes skips this expensive
            // call.
            if (groupsWithChangedOwnerships.Any() || groupsWithChangedMemberships.Any() || numOfUpdatedSecurityGroups > 0)
            {
                try
                {
                    SqlHelper.CalculateFlatPointRoleAssignments();
                }
                catch (Exception ex)
                {
                    // A failure here is logged and not rethrown, so the groups that were already
                    // saved are still returned to the caller.
                    LogManager.WriteException(ex, "Failed RBS calculation after group sync", false);
                }
            }

            // Only the groups whose ownership changed are returned; groups whose membership
            // changed are used only to decide whether to recalculate roles.
            return new UnifiedGroupFetchResult(groupsWithChangedOwnerships, loadedGroups);
        }

        /// <summary>
        /// Method for fetching deleted security groups and updating the database with new state.
        /// </summary>
        /// <param name="groups">List of all fetched groups.</param>
        /// <param name="notFoundGroups">List of groups which could not be found.</param>
        private async Task fetchAndUpdateDeletedSecurityGroups(List<IMsGraphGroup> groups, HashSet<string> notFoundGroups)
        {
            //Query the graph API for the rest of the security groups that we have marked as not deleted in the internal off365groups table but were not
            //queried from the API before. We will mark these groups with the correct sitestate according to the user provided
            //Ids and what we get from the API.

            var sw = Stopwatch.StartNew();
            // Only the requested ids that Graph did not return are checked here. Parsing the
            // loaded groups' Id as a Guid throws if any loaded group has an id that is not a Guid.
            var (notFoundSgs, nonPresentSgs) = await _groupGraphLoader.FilterDeletedSecurityGroups(_groupIds.Except(groups.Select(x => new Guid(x.Id))).ToList());
            sw.Stop();
            _syncOperationData.DeletedSecurityGroupFetchDurationInSeconds = sw.Elapsed.TotalSeconds;

            var notFoundGroupIds = notFoundGroups.Select(x => new Guid(x)).ToList();
            SqlHelper.UpdateDeletedGroups(_tenantId, SiteStateEnum.GroupNotFound, notFoundSgs.Concat(notFoundGroupIds).ToList());
            // The ids in notFoundSgs and the groups the first load could not find are stored as
            // GroupNotFound. Other groups the filter reports as not present are stored as
            // AccessDenied.
            SqlHelper.UpdateDeletedGroups(_tenantId, SiteStateEnum.AccessDenied, nonPresentSgs.Except(notFoundGroupIds).ToList());
        }

        /// <summary>
        /// Method for saving settings (name, owner,...) for the security groups.
        /// </summary>
        /// <param name="groups">List of all fetched groups.</param>
        private void saveSecurityGroupSettings(List<IMsGraphGroup> groups)
        {
            // Every loaded group that is not unified is treated as a security group. Each group
            // goes either here or to saveUnifiedGroupSettings, never to both.
            var groupsWithSettings = groups.Where(x => !MSGraphGroupHelpers.IsUnifiedGroup(x)).ToList();
            if (groupsWithSettings.Any())
            {
                SqlHelper.UpdateSecurityGroups(groupsWithSettings.Select(group => new Guid(group.Id)), _tenantId);
            }
        }

        /// <summary>
        /// Method for saving memberships for the security groups.
        /// </summary>
        /// <param name="groups">List of all fetched groups.</param>
        private int updateSecurityMemberships(List<IMsGraphGroup> groups)
        {
            // Every loaded group is included here, unified groups as well. The returned count of
            // updated groups is what decides, together with the membership changes, whether roles
            // are recalculated.
            var securityGroups = groups.Select(x => new SecurityGroupMemberships() { GroupObjectID = new Guid(x.Id), MemberGroupName = O365ModelHelper.GetSecurityGroupIdentifier(x, false), OwnerGroupName = O365ModelHelper.GetSecurityGroupIdentifier(x, true) });
            return SqlHelper.UpdateMemberships(securityGroups, _tenantId);
        }

        /// <summary>
        /// Method for saving settings for the unified group.
        /// </summary>
        /// <param name="groups">List of all fetched groups.</param>
        private void saveUnifiedGroupSettings(List<IMsGraphGroup> groups)
        {
            var unifiedGroups = groups.Where(x => MSGraphGroupHelpers.IsUnifiedGroup(x)).ToList();
            if (unifiedGroups.Any())
            {
                SqlHelper.UpdateUnifiedGroups(unifiedGroups.Select(group => new UnifiedGroupObjectEntry(group)), _tenantId);
            }
        }

        /// <summary>
        /// Method for saving settings for the Microsoft Teams.
        /// </summary>
        /// <param name="groups">List of all fetched groups.</param>
        private void saveTeamsAndChannels(List<IMsGraphGroup> groups)
        {
            var teamsGroups = groups.Where(x => x.ContainsTeamData()).ToList();

            if (teamsGroups.Count > 0)
            {
                // This is set only when at least one group has team data, and otherwise stays 0.
                _syncOperationData.NumberOfChangedTeamChannels =
                    SqlHelper.UpdateMicrosoftTeamChannels(teamsGroups
                    .Where(x => x.TeamData.Channels != null)
                    .SelectMany(teamSettings => teamSettings.TeamData.Channels
                        .Select(channel => new TeamsChannelTableEntry(channel, new Guid(teamSettings.Id)))), _tenantId);
            }
        }

        /// <summary>
        /// Methog for saving memberships for the unified groups.
        /// </summary>
        /// <param name="groups">List of all fetched groups.</param>
        private (HashSet<int>, HashSet<int>) saveMemberships(List<IMsGraphGroup> groups)
        {
            // Members are saved first and owners second, and the final flag keeps the two sets
            // apart. Each call returns the added and removed counts for the telemetry event, plus
            // the ids of the groups that changed.
            var (numOfAddedMembers, numOfRemovedMembers, groupsWithChangedMemebership) = SqlHelper.InsertOrDeleteGroupUsers(getMembersFromGroups(groups), _tenantId, false);
            _syncOperationData.NumberOfGroupMembershipsChanges = new Tuple<int, int>(numOfAddedMembers, numOfRemovedMembers);

            var (numOfAddedOwners, numOfRemovedOwners, groupsWithChangedOwnership) = SqlHelper.InsertOrDeleteGroupUsers(getOwnersFromGroups(groups), _tenantId, true);
            _syncOperationData.NumberOfGroupOwnershipsChanges = new Tuple<int, int>(numOfAddedOwners, numOfRemovedOwners);

            return (groupsWithChangedMemebership, groupsWithChangedOwnership);
        }

        /// <summary>
        /// Method for gathering all groups members.
        /// </summary>
        /// <param name="groups">List of all loaded groups</param>
        /// <returns>List of all groups members</returns>
        private List<GroupMemberships> getMembersFromGroups(List<IMsGraphGroup> groups)
        {
            var groupsMembers = new List<GroupMemberships>();
            foreach (var group in groups)
            {
                var members = new List<GroupMemberships>();
                if (group.Users != null)
                {
                    foreach (var member in group.Users)
                    {
                        // Principals with an empty principal name are skipped, and so are
                        // principals the system principals service says to ignore. If every member
                        // is skipped, the group falls through to the placeholder entry.
                        if (!String.IsNullOrEmpty(member.UserPrincipalName) && !_systemPrincipalsService.ShouldIgnorePrincipal(member.UserPrincipalName))
                        {
                            members.Add(new GroupMemberships(group, member, false));
                        }
                    }
                }
                if (!members.Any())
                {
                    // A group with no usable members still gets one placeholder entry, so
                    // InsertOrDeleteGroupUsers receives the group and can remove the members it
                    // had before. Without this entry, those old rows would stay in place.
                    members.Add(GroupMemberships.GetEmptyGroupMembership(group, false));
                }

                groupsMembers.AddRange(members);
            }

            return groupsMembers;
        }

        /// <summary>
        /// Method for gathering all groups owners.
        /// </summary>
        /// <param name="groups">List of all loaded groups</param>
        /// <returns>List of all groups owners</returns>
        private List<GroupMemberships> getOwnersFromGroups(List<IMsGraphGroup> groups)
        {
            var groupsMembers = new List<GroupMemberships>();
            foreach (var group in groups)
            {
                var owners = new List<GroupMemberships>();
                if (group.Owners != null)
                {
                    foreach (var member in group.Owners)
                    {
                        if (!String.IsNullOrEmpty(member.UserPrincipalName) && !_systemPrincipalsService.ShouldIgnorePrincipal(member.UserPrincipalName))
                        {
                            owners.Add(new GroupMemberships(group, member, true));
                        }
                    }
                }
                if (!owners.Any())
                {
                    // This is the same placeholder rule used for members, here for owners, so that
                    // a group whose owners were all removed still has its old ownership rows
                    // cleared.
                    owners.Add(GroupMemberships.GetEmptyGroupMembership(group, true));
                }

                groupsMembers.AddRange(owners);
            }

            return groupsMembers;
        }
        #endregion
    }
}
