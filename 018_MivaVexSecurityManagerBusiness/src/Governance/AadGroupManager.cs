/*
 * Applies bulk membership changes to AAD security and unified groups: adding users, demoting
 * owners to members, promoting members to owners, and removing members or owners. Each change goes
 * first through the Graph group manager and is then mirrored into the local groups repository, and
 * each user/group pair is reported to the progress notifier between OnJobStarted and
 * OnJobFinished. The demote, promote and remove paths each build one AadActionHelper up front. It
 * holds the group and principal lookups, the caller's group permissions, a running row counter and
 * a sticky error flag, and every per-row step reads and updates it. After the loop, connected
 * unified groups whose owners changed have their site admin data and external-user counts
 * recalculated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.Notifier.DTO.SecurityGroupActions;
using MivaVex.SecurityManager.Base.Notifier.DTO.UnifiedGroupActions;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SecurityGroup;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.SPO.Graph;

namespace MivaVex.SecurityManager.Business.Governance
{
    /// <summary>
    /// Keeps no per-run state in its own fields; everything a run accumulates lives in locals or in
    /// the AadActionHelper created by each public method.
    /// </summary>
    public class AadGroupManager : IAadGroupManager
    {
        private readonly IPointSecurityContext _pointSecurityContext;
        private readonly IGraphGroupManager _graphGroupManager;
        private readonly IUnifiedGroupsRepository _groupsRepository;
        private readonly ISecurityGroupsRepository _securityGroupsRepository;
        private readonly IPrincipalService _principalService;
        private readonly IPointRolesService _pointRolesService;
        private readonly ISitesRepository _sitesRepository;
        public AadGroupManager(IPointSecurityContext pointSecurityContext,
            IGraphGroupManager graphGroupManager,
            IUnifiedGroupsRepository groupsRepository,
            IPrincipalService principalService, ISecurityGroupsRepository securityGroupsRepository, IPointRolesService pointRolesService, ISitesRepository sitesRepository)
        {
            _pointSecurityContext = pointSecurityContext;
            _graphGroupManager = graphGroupManager;
            _groupsRepository = groupsRepository;
            _principalService = principalService;
            _securityGroupsRepository = securityGroupsRepository;
            _pointRolesService = pointRolesService;
            _sitesRepository = sitesRepository;
        }

        /// <summary>
        /// Adds every ensured user to every requested group. Groups that resolve as security-group
        /// principals go through SecurityGroupsUtility; all other requested ids are only reported
        /// as failures. Unlike the other public methods, this one tolerates a null
        /// progressNotifier.
        /// </summary>
        public async Task AddMembersToSecurityGroup(AddMembersDTO addMembersData, IProgressNotifier progressNotifier)
        {
            // Requested group ids that come back here are the connected groups; the set of their
            // PrincipalIDs is used to find which requested ids did not resolve.
            var securityGroups = (await _principalService.GetSecurityGroupsPrincipalsByPrincipalId(addMembersData.TenantId, addMembersData.Groups)).ToList();
            var connectedSecurityGroupIds = new HashSet<int>(securityGroups.Select(sg => sg.PrincipalID));
            var groupsToLookUp = addMembersData.Groups.Where(g => !connectedSecurityGroupIds.Contains(g)).ToList();

            // The second lookup is skipped when every requested id resolved, so an empty list is
            // never sent to GetAllPrincipals.
            var nonConnectedGroups = groupsToLookUp.Any() ? await _principalService.GetAllPrincipals(addMembersData.TenantId, groupsToLookUp) : new List<PrincipalInfo>();

            // Only principals the people-picker ensure step returns are processed; users it cannot
            // ensure are not counted or reported.
            var ensuredPrincipalResult = await _principalService.EnsurePeoplePickerPrincipals(addMembersData.TenantId, addMembersData.Users);
            var users = ensuredPrincipalResult.EnsuredPrincipals;
            // Total steps equal users × all groups. For example, 3 users, 2 connected groups and 1
            // other group give 9 steps.
            progressNotifier?.OnJobStarted(new InitialEntityDTO(users.Count * (securityGroups.Count + nonConnectedGroups.Count)));

            var securityGroupsUtility = new SecurityGroupsUtility(_graphGroupManager, _groupsRepository);
            // The utility reports the connected-group rows, which occupy positions 1 to users ×
            // connected. It returns true if any of them failed.
            var hasErrors = await securityGroupsUtility.AddMembersToSecurityGroup(users, securityGroups, progressNotifier, addMembersData.AddOwners);

            // Any non-connected group makes the whole job end in Error, because none of its rows
            // can succeed.
            var hasErrorsAtNonConnectedGroups = nonConnectedGroups.Any();
            // Numbering continues after the utility's rows. With the 3 × 2 example the counter
            // starts at 6, so the remaining rows are numbered 7, 8 and 9.
            int iteration = users.Count * securityGroups.Count;
            foreach (var group in nonConnectedGroups)
            {
                foreach (var user in users)
                {
                    iteration++;
                    // These rows are built straight as errors; no Graph or repository call is made
                    // for non-connected groups.
                    var memberDetails = new UnifiedGroupMemberEntityDTO(user.PrincipalID, user.DisplayName, group.PrincipalID, group.DisplayName, iteration)
                    {
                        IsAddAction = true,
                        LoadingStepStatus = LoadingStepStatusEnum.Error,
                        ErrorMessage = "Can't add users to " + group.DisplayName
                    };

                    progressNotifier?.OnJobUpdated(memberDetails);
                }
            }

            progressNotifier?.OnJobFinished(null, hasErrors || hasErrorsAtNonConnectedGroups ? ProgressActionStateEnum.Error : ProgressActionStateEnum.Success);
        }

        /// <summary>
        /// Demotes each listed owner to a plain member: it removes owner status, then adds
        /// membership. progressNotifier must be non-null here, and the step total is the number of
        /// requested rows.
        /// </summary>
        public async Task ChangeToSecurityGroupMembers(AadGroupMemberDTO changeMembersData, IProgressNotifier progressNotifier)
        {
            progressNotifier.OnJobStarted(new InitialEntityDTO(changeMembersData.Principals.Count));
            var helper = await getActionHelperAsync(changeMembersData);

            // Sorting by parent group keeps all rows for one group together in processing and in
            // the progress stream.
            foreach (var principal in changeMembersData.Principals.OrderBy(p => p.ParentAadGroupPrincipalDatabaseId))
            {
                await changeToMembersInternal(changeMembersData, progressNotifier, helper, principal);
            }

            // Only connected unified groups touched by a demotion that did not fully fail are
            // recalculated, once each, because the set removes duplicates.
            if (helper.ConnectedUnifiedGroupIdsWhereOwnerHasChanged.Any())
            {
                await calculateRbsAsync(changeMembersData.TenantId, helper.ConnectedUnifiedGroupIdsWhereOwnerHasChanged, "Failed to calculate RBS after changing owners to members in aad groups");
            }

            progressNotifier.OnJobFinished(null, helper.HadErrors ? ProgressActionStateEnum.Error : ProgressActionStateEnum.Success);
        }

        /// <summary>
        /// Handles one demotion row. The three guards each advance the row counter and return
        /// early; only rows that pass all three reach Graph.
        /// </summary>
        private async Task changeToMembersInternal(AadGroupMemberDTO changeMembersData, IProgressNotifier progressNotifier, AadActionHelper helper, AadGroupUserRole principal)
        {
            // A principal missing from the lookup is skipped silently: no progress row is sent and
            // HadErrors is not set.
            if (!helper.PrincipalsLookup.TryGetValue(principal.PrincipalDatabaseId, out var memberInfo))
            {
                helper.MembersChanged++;
                return;
            }

            // The group id is absent when the repository did not return that group or returned it
            // without a PrincipalID.
            if (!helper.GroupsLookup.TryGetValue(principal.ParentAadGroupPrincipalDatabaseId, out var groupInfo))
            {
                helper.MembersChanged++;
                await onNotExecutable(helper, progressNotifier, principal, memberInfo, changeMembersData.TenantId);
                return;
            }

            // Permission is checked against the group's owners principal; when that is null, id 0
            // is checked instead.
            if (!helper.CurrentUserGroupPermissions.CanAccessObject(groupInfo.OwnersPrincipalID.GetValueOrDefault()))
            {
                helper.MembersChanged++;
                onAccessDenied(helper, groupInfo, progressNotifier, principal, memberInfo, changeMembersData.TenantId);
                return;
            }

            // The row position is the counter plus one. On this path the counter itself is not
            // advanced afterwards.
            var memberDetails = new ChangeGroupMemberDTO(principal.PrincipalDatabaseId, memberInfo.DisplayName, groupInfo.PrincipalID ?? -1, groupInfo.PrincipalName, UnifiedGroupMemberTypeEnum.Member, helper.MembersChanged + 1);

            int actionErrorCount = 0;
            try
            {
                // Assumed true up front and reset to false only when the Graph call or repository
                // write fails unexpectedly.
                memberDetails.IsRemovedAsOwner = true;
                await _graphGroupManager.RemoveOwner(groupInfo.GroupObjectID.ToString(), memberInfo.Id);

                if (groupInfo.OwnersPrincipalID.HasValue)
                {
                    await _groupsRepository.RemoveGroupOwnership(groupInfo.OwnersPrincipalID.Value, memberInfo.PrincipalID);
                }
            }
            catch (NotInGroupException)
            {
                // The user is already not an owner in the directory, so only the local ownership
                // row is removed to keep the repository in step.
                if (groupInfo.OwnersPrincipalID.HasValue)
                {
                    await _groupsRepository.RemoveGroupOwnership(groupInfo.OwnersPrincipalID.Value, memberInfo.PrincipalID);
                }
            }
            catch (Exception e)
            {
                actionErrorCount++;
                helper.HadErrors = true;
                LogManager.WriteException(e, "Failed to remove user from group owners.", false);
                memberDetails.LoadingStepStatus = LoadingStepStatusEnum.Error;
                // The trailing space lets the membership step's message be appended after this one
                // in the same string.
                memberDetails.ErrorMessage = e.Message + " ";
                memberDetails.IsRemovedAsOwner = false;
            }

            try
            {
                memberDetails.IsAddedAsMember = true;
                // Membership is attempted even if owner removal failed, so a row can end
                // half-applied and carries both flags to show which part worked.
                await _graphGroupManager.AddMember(groupInfo.GroupObjectID.ToString(), memberInfo.Id);

                if (groupInfo.MembersPrincipalID.HasValue)
                {
                    await _groupsRepository.AddGroupMember(groupInfo.MembersPrincipalID.Value, memberInfo.PrincipalID);
                }
            }
            catch (AlreadyInGroupException)
            {
                // The user is already a member in the directory; the local membership row is still
                // written.
                if (groupInfo.MembersPrincipalID.HasValue)
                {
                    await _groupsRepository.AddGroupMember(groupInfo.MembersPrincipalID.Value, memberInfo.PrincipalID);
                }
            }
            catch (Exception e)
            {
                actionErrorCount++;
                helper.HadErrors = true;
                LogManager.WriteException(e, "Failed to add user to group members.", false);
                memberDetails.LoadingStepStatus = LoadingStepStatusEnum.Error;
                // Appends rather than overwrites, so a double failure shows both messages.
                memberDetails.ErrorMessage += e.Message;
                memberDetails.IsAddedAsMember = false;
            }

            progressNotifier.OnJobUpdated(memberDetails);

            // actionErrorCount is 2 only when both steps failed. With one failure, the connected
            // group is still recorded for RBS recalculation, since one side of the ownership
            // change may have happened.
            if (actionErrorCount < 2 && groupInfo.ConnectedUnifiedGroupId.HasValue)
            {
                helper.ConnectedUnifiedGroupIdsWhereOwnerHasChanged.Add(groupInfo.ConnectedUnifiedGroupId.Value);
            }
        }

        /// <summary>
        /// Promotes each listed principal to owner of its parent group. It has the same
        /// preconditions, ordering and final RBS step as the demotion path.
        /// </summary>
        public async Task PromoteToSecurityGroupOwners(AadGroupMemberDTO promoteOwnersData, IProgressNotifier progressNotifier)
        {
            progressNotifier.OnJobStarted(new InitialEntityDTO(promoteOwnersData.Principals.Count));
            var helper = await getActionHelperAsync(promoteOwnersData);

            foreach (var principal in promoteOwnersData.Principals.OrderBy(p => p.ParentAadGroupPrincipalDatabaseId))
            {
                await promoteToOwnersInternal(promoteOwnersData, progressNotifier, helper, principal);
            }

            if (helper.ConnectedUnifiedGroupIdsWhereOwnerHasChanged.Any())
            {
                await calculateRbsAsync(promoteOwnersData.TenantId, helper.ConnectedUnifiedGroupIdsWhereOwnerHasChanged, "Failed to calculate RBS after promoting members to owners in aad groups");
            }

            progressNotifier.OnJobFinished(null, helper.HadErrors ? ProgressActionStateEnum.Error : ProgressActionStateEnum.Success);
        }

        /// <summary>
        /// Handles one promotion row. The guard steps match changeToMembersInternal. The Graph
        /// owner add is followed by the repository owner write.
        /// </summary>
        private async Task promoteToOwnersInternal(AadGroupMemberDTO promoteOwnersData, IProgressNotifier progressNotifier, AadActionHelper helper, AadGroupUserRole principal)
        {
            if (!helper.PrincipalsLookup.TryGetValue(principal.PrincipalDatabaseId, out var memberInfo))
            {
                helper.MembersChanged++;
                return;
            }

            if (!helper.GroupsLookup.TryGetValue(principal.ParentAadGroupPrincipalDatabaseId, out var groupInfo))
            {
                helper.MembersChanged++;
                await onNotExecutable(helper, progressNotifier, principal, memberInfo, promoteOwnersData.TenantId);
                return;
            }

            if (!helper.CurrentUserGroupPermissions.CanAccessObject(groupInfo.OwnersPrincipalID.GetValueOrDefault()))
            {
                helper.MembersChanged++;
                onAccessDenied(helper, groupInfo, progressNotifier, principal, memberInfo, promoteOwnersData.TenantId);
                return;
            }

            // Built with the Owner role and position counter plus one; its status changes only in
            // the generic catch.
            var memberDetails = new UnifiedGroupMemberEntityDTO(principal.PrincipalDatabaseId, memberInfo.DisplayName, groupInfo.PrincipalID ?? -1, groupInfo.PrincipalName, UnifiedGroupMemberTypeEnum.Owner, helper.MembersChanged + 1, false);

            try
            {
                await _graphGroupManager.AddOwner(groupInfo.GroupObjectID.ToString(), memberInfo.Id);

                if (groupInfo.OwnersPrincipalID.HasValue)
                {
                    // principal.PrincipalDatabaseId equals memberInfo.PrincipalID here, because
                    // the principal lookup is keyed by that id.
                    await _groupsRepository.AddGroupOwner(groupInfo.OwnersPrincipalID.Value, principal.PrincipalDatabaseId);
                }

                if (groupInfo.ConnectedUnifiedGroupId.HasValue)
                {
                    // Recorded only after Graph and the repository both succeeded, so a failed
                    // promotion does not trigger recalculation.
                    helper.ConnectedUnifiedGroupIdsWhereOwnerHasChanged.Add(groupInfo.ConnectedUnifiedGroupId.Value);
                }
            }
            catch (AlreadyInGroupException)
            {
                // An existing owner still gets the local owner row and still marks the connected
                // group, so the repository and RBS catch up with the directory.
                if (groupInfo.OwnersPrincipalID.HasValue)
                {
                    await _groupsRepository.AddGroupOwner(groupInfo.OwnersPrincipalID.Value, principal.PrincipalDatabaseId);
                }

                if (groupInfo.ConnectedUnifiedGroupId.HasValue)
                {
                    helper.ConnectedUnifiedGroupIdsWhereOwnerHasChanged.Add(groupInfo.ConnectedUnifiedGroupId.Value);
                }
            }
            catch (Exception e)
            {
                // Sets only the run-wide error flag; no connected group is recorded for this row.
                helper.HadErrors = true;
                LogManager.WriteException(e, "Failed to promote member to group owner.", false);
                memberDetails.LoadingStepStatus = LoadingStepStatusEnum.Error;
                memberDetails.ErrorMessage = e.Message;
            }
            finally
            {
                // Runs on every path past the guards, so each processed row is reported exactly
                // once, even when the repository write inside a catch throws.
                progressNotifier.OnJobUpdated(memberDetails);
                // The counter advances only when the requested role does not already include the
                // Owner flag; rows already marked Owner leave it unchanged.
                if (!principal.RoleType.HasFlag(UnifiedGroupMemberTypeEnum.Owner))
                {
                    helper.MembersChanged++;
                }
            }
        }

        /// <summary>
        /// Removes each listed principal from its parent group, and from the owners too when its
        /// role includes Owner. progressNotifier must be non-null for the start and finish calls.
        /// </summary>
        public async Task RemoveGroupMembers(AadGroupMemberDTO removeFromGroupData, IProgressNotifier progressNotifier)
        {
            progressNotifier.OnJobStarted(new InitialEntityDTO(removeFromGroupData.Principals.Count));
            var helper = await removeGroupMembersInternal(removeFromGroupData, progressNotifier);
            progressNotifier.OnJobFinished(null, helper.HadErrors ? ProgressActionStateEnum.Error : ProgressActionStateEnum.Success);
        }

        /// <summary>
        /// Returns the helper so the caller can read HadErrors. Compared with the other paths it
        /// adds a group-type guard and a final external-user recount.
        /// </summary>
        private async Task<AadActionHelper> removeGroupMembersInternal(AadGroupMemberDTO removeFromGroupData, IProgressNotifier progressNotifier)
        {

            var helper = await getActionHelperAsync(removeFromGroupData);

            foreach (var userRoleData in removeFromGroupData.Principals.OrderBy(p => p.ParentAadGroupPrincipalDatabaseId))
            {
                if (!helper.PrincipalsLookup.TryGetValue(userRoleData.PrincipalDatabaseId, out var memberInfo))
                {
                    helper.MembersChanged++;
                    continue;
                }

                if (!helper.GroupsLookup.TryGetValue(userRoleData.ParentAadGroupPrincipalDatabaseId, out var groupInfo))
                {
                    helper.MembersChanged++;
                    await onNotExecutable(helper, progressNotifier, userRoleData, memberInfo, removeFromGroupData.TenantId);
                    continue;
                }

                // Checked before permissions, so an unsupported group type is reported as such
                // even when the caller lacks access.
                if (!isRemoveActionSupportedForAadGroupType(groupInfo))
                {
                    helper.MembersChanged++;
                    onGroupNotSupported(helper, groupInfo, progressNotifier, userRoleData, memberInfo, removeFromGroupData.TenantId);
                    continue;
                }

                if (!helper.CurrentUserGroupPermissions.CanAccessObject(groupInfo.OwnersPrincipalID.GetValueOrDefault()))
                {
                    helper.MembersChanged++;
                    onAccessDenied(helper, groupInfo, progressNotifier, userRoleData, memberInfo, removeFromGroupData.TenantId);
                }
                else
                {
                    // The group's Type picks the unified or security-group path. Both return a row
                    // carrying the outcome of every step tried.
                    SecurityGroupMemberEntityDTO memberDetails = groupInfo.Type == SecurityGroupTypeEnum.UnifiedGroup ? await removeUserFromUnifiedGroup(groupInfo, memberInfo, helper, userRoleData) : await removeUserFromSecurityGroup(groupInfo, memberInfo, helper, userRoleData);
                    progressNotifier?.OnJobUpdated(memberDetails);
                    helper.MembersChanged++;
                }
            }

            if (helper.ConnectedUnifiedGroupIdsWhereOwnerHasChanged.Any())
            {
                await calculateRbsAsync(removeFromGroupData.TenantId, helper.ConnectedUnifiedGroupIdsWhereOwnerHasChanged, "Failed to calculate RBS after removing user from aad groups");
            }

            // The recount runs if any looked-up principal is external and any looked-up group has
            // a connected unified group. It covers every connected group in the lookup, whether or
            // not its removal succeeded.
            if (helper.PrincipalsLookup.Values.Any(x => x.IsExternal) && helper.GroupsLookup.Values.Any(x => x.ConnectedUnifiedGroupId.HasValue))
            {
                await calculateExternalUsers(removeFromGroupData.TenantId, helper.GroupsLookup.Values.Where(x => x.ConnectedUnifiedGroupId.HasValue).Select(x => x.ConnectedUnifiedGroupId.Value));
            }

            return helper;
        }
        /// <summary>
        /// Membership is removed first and ownership second. Only the owner step marks the
        /// connected unified group for RBS recalculation.
        /// </summary>
        private async Task<SecurityGroupMemberEntityDTO> removeUserFromUnifiedGroup(SecurityGroupData unifiedGroupInfo, PrincipalLookupDataWithType memberInfo, AadActionHelper helper, AadGroupUserRole removeUserData)
        {
            var isOwner = removeUserData.RoleType.HasFlag(UnifiedGroupMemberTypeEnum.Owner);
            var memberDetails = new SecurityGroupMemberEntityDTO(removeUserData.PrincipalDatabaseId, memberInfo.PrincipalType, memberInfo.DisplayName, unifiedGroupInfo.PrincipalName, helper.MembersChanged + 1)
            {
                ConnectedUnifiedGroupId = unifiedGroupInfo.ConnectedUnifiedGroupId
            };
            // |= keeps HadErrors true once any row has failed; a later success cannot clear it.
            helper.HadErrors |= await tryRemoveUserFromMembers(unifiedGroupInfo, memberInfo, memberDetails, removeUserData);

            if (isOwner)
            {
                helper.HadErrors |= await tryRemoveUserFromOwners(unifiedGroupInfo, memberInfo, memberDetails, removeUserData);

                // Recorded whether or not owner removal succeeded.
                if (unifiedGroupInfo.ConnectedUnifiedGroupId.HasValue)
                {
                    helper.ConnectedUnifiedGroupIdsWhereOwnerHasChanged.Add(unifiedGroupInfo.ConnectedUnifiedGroupId.Value);
                }
            }

            return memberDetails;
        }

        /// <summary>
        /// Same two steps as the unified path, but no connected group is recorded, so removing a
        /// security-group owner triggers no RBS recalculation.
        /// </summary>
        private async Task<SecurityGroupMemberEntityDTO> removeUserFromSecurityGroup(SecurityGroupData securityGroupInfo, PrincipalLookupDataWithType memberInfo, AadActionHelper helper, AadGroupUserRole removeUserData)
        {
            var isOwner = removeUserData.RoleType.HasFlag(UnifiedGroupMemberTypeEnum.Owner);
            var memberDetails = new SecurityGroupMemberEntityDTO(removeUserData.PrincipalDatabaseId, memberInfo.PrincipalType, memberInfo.DisplayName, securityGroupInfo.PrincipalName, helper.MembersChanged + 1);

            helper.HadErrors |= await tryRemoveUserFromMembers(securityGroupInfo, memberInfo, memberDetails, removeUserData);

            if (isOwner)
            {
                helper.HadErrors |= await tryRemoveUserFromOwners(securityGroupInfo, memberInfo, memberDetails, removeUserData);
            }

            return memberDetails;
        }

        /// <summary>
        /// Returns true only for an unexpected failure. A user already absent from the group is not
        /// an error, and the local membership row is still removed.
        /// </summary>
        private async Task<bool> tryRemoveUserFromMembers(SecurityGroupData groupInfo, PrincipalLookupDataWithType memberInfo, SecurityGroupMemberEntityDTO memberDetails, AadGroupUserRole removeUserData)
        {
            var aadGroupId = groupInfo.GroupObjectID.ToString();
            // The owner step sets RoleType again afterwards, so an owner row ends up reported with
            // the Owner role.
            memberDetails.RoleType = UnifiedGroupMemberTypeEnum.Member;
            var hadErrors = false;
            try
            {
                await _graphGroupManager.RemoveMember(aadGroupId, memberInfo.Id);

                if (groupInfo.MembersPrincipalID.HasValue)
                {
                    await _groupsRepository.RemoveGroupMembership(groupInfo.MembersPrincipalID.Value, removeUserData.PrincipalDatabaseId);
                }
            }
            catch (NotInGroupException ex)
            {
                if (groupInfo.MembersPrincipalID.HasValue)
                {
                    await _groupsRepository.RemoveGroupMembership(groupInfo.MembersPrincipalID.Value, removeUserData.PrincipalDatabaseId);
                }

                // The warning is raised only for rows that are not owners; for owner rows the
                // row's status is left to the owner step.
                if (!removeUserData.RoleType.HasFlag(UnifiedGroupMemberTypeEnum.Owner))
                {
                    memberDetails.LoadingStepStatus = LoadingStepStatusEnum.Warning;
                    memberDetails.ErrorMessage = ex.Message;
                }
            }
            catch (Exception e)
            {
                hadErrors = true;
                LogManager.WriteException(e, "Failed to remove member from group", false);
                memberDetails.LoadingStepStatus = LoadingStepStatusEnum.Error;
                // If the owner step later fails too, its message replaces this one.
                memberDetails.ErrorMessage = e.Message;
            }

            return hadErrors;
        }

        /// <summary>
        /// Mirrors tryRemoveUserFromMembers for ownership: an absent owner is tolerated, and any
        /// other failure marks the row as Error and returns true.
        /// </summary>
        private async Task<bool> tryRemoveUserFromOwners(SecurityGroupData groupInfo, PrincipalLookupDataWithType memberInfo, SecurityGroupMemberEntityDTO memberDetails, AadGroupUserRole removeUserData)
        {
            var aadGroupId = groupInfo.GroupObjectID.ToString();
            memberDetails.RoleType = UnifiedGroupMemberTypeEnum.Owner;
            var hadErrors = false;
            try
            {
                await _graphGroupManager.RemoveOwner(aadGroupId, memberInfo.Id);
                if (groupInfo.OwnersPrincipalID.HasValue)
                {
                    await _groupsRepository.RemoveGroupOwnership(groupInfo.OwnersPrincipalID.Value, removeUserData.PrincipalDatabaseId);
                }
            }
            catch (NotInGroupException)
            {
                if (groupInfo.OwnersPrincipalID.HasValue)
                {
                    await _groupsRepository.RemoveGroupOwnership(groupInfo.OwnersPrincipalID.Value, removeUserData.PrincipalDatabaseId);
                }
            }
            catch (Exception e)
            {
                hadErrors = true;
                LogManager.WriteException(e, "Failed to remove owner from group", false);
                memberDetails.LoadingStepStatus = LoadingStepStatusEnum.Error;
                memberDetails.ErrorMessage = e.Message;
            }

            return hadErrors;
        }

        /// <summary>
        /// Recalculates admin data and external users for the sites connected to the given unified
        /// groups. Failures are logged as warnings and never stop the caller.
        /// </summary>
        private async Task calculateRbsAsync(int tenantId, IEnumerable<int> ownerChangedConnectedUnifiedGroupIds, string errorMessage)
        {
            // The ids are filtered through IntersectWith on a permissions object that holds only
            // ViewPermission, and only the ids it returns are loaded.
            var groupsWherePminHasRemovedRBS = new PointUserGroupPermissions() { PointRolePermissions = PointRBSBasePermissionsEnum.ViewPermission }.IntersectWith(ownerChangedConnectedUnifiedGroupIds);
            var unifiedGroups = await _groupsRepository.GetUnifiedGroupsByTenantIdAsync(tenantId, groupsWherePminHasRemovedRBS, CancellationToken.None);
            // Unified groups without a connected site collection are skipped; if none remain, no
            // service call is made.
            var connectedSiteIds = unifiedGroups.Where(ug => ug.ConnectedSiteCollectionID.HasValue).Select(ug => ug.ConnectedSiteCollectionID.Value).ToList();
            if (connectedSiteIds.Any())
            {
                try
                {
                    // Admin data is calculated for all sites concurrently, and that phase finishes
                    // before the external-user phase starts. A failure in the first phase means
                    // the second never runs.
                    await Task.WhenAll(connectedSiteIds.Select(_pointRolesService.CalculateAndSetAdminDataForSite));
                    await Task.WhenAll(connectedSiteIds.Select(_pointRolesService.CalculateExternalUsersOnSite));
                }
                catch (Exception e)
                {
                    LogManager.WriteWarning(e, errorMessage);
                }
            }
        }

        /// <summary>
        /// Recounts external users per connected site and stores each count in the sites
        /// repository, using the same id filter as calculateRbsAsync.
        /// </summary>
        private async Task calculateExternalUsers(int tenantId, IEnumerable<int> membershipChangedUnifiedGroupIds)
        {
            var groupsWherePminHasRemovedRBS = new PointUserGroupPermissions() { PointRolePermissions = PointRBSBasePermissionsEnum.ViewPermission }.IntersectWith(membershipChangedUnifiedGroupIds);
            var unifiedGroups = await _groupsRepository.GetUnifiedGroupsByTenantIdAsync(tenantId, groupsWherePminHasRemovedRBS, CancellationToken.None);
            var connectedSiteIds = unifiedGroups.Where(ug => ug.ConnectedSiteCollectionID.HasValue).Select(ug => ug.ConnectedSiteCollectionID.Value).ToList();
            try
            {
                // Sites are handled one at a time. The first failure ends the loop, so later sites
                // keep their stored counts.
                foreach (var siteID in connectedSiteIds)
                {
                    var numExternal = await _pointRolesService.CalculateExternalUsersOnSite(siteID);
                    await _sitesRepository.UpdateNumberOfExternalUsersOnSite(siteID, numExternal, CancellationToken.None);
                }
            }
            catch (Exception e)
            {
                LogManager.WriteWarning(e, "Failed to recalculate external users");
                return;
            }
        }

        /// <summary>
        /// Groups with no type are treated as removable together with plain security and unified
        /// groups; every other type is refused.
        /// </summary>
        private bool isRemoveActionSupportedForAadGroupType(SecurityGroupData groupData)
        {
            if (!groupData.Type.HasValue || groupData.Type == SecurityGroupTypeEnum.SecurityGroup || groupData.Type == SecurityGroupTypeEnum.UnifiedGroup)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reports a row whose parent group was not in the lookup. The caller has already advanced
        /// the counter, so helper.MembersChanged here equals the counter-plus-one position used by
        /// successful rows.
        /// </summary>
        private async Task onNotExecutable(AadActionHelper helper, IProgressNotifier progressNotifier, AadGroupUserRole userData, PrincipalLookupDataWithType memberInfo, int tenantId)
        {
            // The group is fetched again by id only to get a display name; the name is null if
            // nothing comes back.
            var groupPrincipalInfo = await _securityGroupsRepository.GetSpecificGroups(tenantId, new List<int> { userData.ParentAadGroupPrincipalDatabaseId });
            progressNotifier.OnJobUpdated(new UnifiedGroupMemberEntityDTO(userData.PrincipalDatabaseId, memberInfo.DisplayName, userData.ParentAadGroupPrincipalDatabaseId,
                    groupPrincipalInfo.FirstOrDefault()?.PrincipalName, userData.RoleType, helper.MembersChanged, false)
            {
                LoadingStepStatus = LoadingStepStatusEnum.Error,
                ErrorMessage = "Action failed. Group not found."
            });
            helper.HadErrors = true;
        }

        /// <summary>
        /// Reports a refused group type as an error row at the current counter position and marks
        /// the run as failed.
        /// </summary>
        private void onGroupNotSupported(AadActionHelper helper, SecurityGroupData groupData, IProgressNotifier progressNotifier, AadGroupUserRole removeUserData, PrincipalLookupDataWithType memberInfo, int tenantId)
        {
            progressNotifier.OnJobUpdated(new UnifiedGroupMemberEntityDTO(removeUserData.PrincipalDatabaseId, memberInfo.DisplayName, removeUserData.ParentAadGroupPrincipalDatabaseId,
                groupData.PrincipalName, removeUserData.RoleType, helper.MembersChanged, false)
            {
                LoadingStepStatus = LoadingStepStatusEnum.Error,
                ErrorMessage = "Distributed lists and Mail-enabled security groups are not supported."
            });
            helper.HadErrors = true;
        }

        /// <summary>
        /// Reports a failed permission check as an error row at the current counter position and
        /// marks the run as failed.
        /// </summary>
        private void onAccessDenied(AadActionHelper helper, SecurityGroupData groupData, IProgressNotifier progressNotifier, AadGroupUserRole removeUserData, PrincipalLookupDataWithType memberInfo, int tenantId)
        {
            progressNotifier.OnJobUpdated(new UnifiedGroupMemberEntityDTO(removeUserData.PrincipalDatabaseId, memberInfo.DisplayName, removeUserData.ParentAadGroupPrincipalDatabaseId,
                groupData.PrincipalName, removeUserData.RoleType, helper.MembersChanged, false)
            {
                LoadingStepStatus = LoadingStepStatusEnum.Error,
                ErrorMessage = "You must be owner of the group or Point Admin to be able to execute this action."
            });
            helper.HadErrors = true;
        }

        /// <summary>
        /// Loads everything the per-row steps need in one pass: the distinct parent groups, the
        /// distinct principals, and the caller's AAD group permissions for the tenant.
        /// </summary>
        private async Task<AadActionHelper> getActionHelperAsync(AadGroupMemberDTO groupDto)
        {
            var groupIds = groupDto.Principals.Select(rm => rm.ParentAadGroupPrincipalDatabaseId).Distinct().ToList();
            var groups = (await _securityGroupsRepository.GetSpecificGroups(groupDto.TenantId, groupIds)).ToList();
            var principals = await _principalService.GetAllPrincipals(groupDto.TenantId, groupDto.Principals.Select(p => p.PrincipalDatabaseId).Distinct().ToList());

            var currentPermissions = _pointSecurityContext.GetAadGroupPermissions(groupDto.TenantId);
            // Groups without a PrincipalID are dropped, so their rows later fail the group lookup.
            // Two returned groups sharing one PrincipalID would make ToDictionary throw.
            var groupLookup = groups.Where(x => x.PrincipalID.HasValue).ToDictionary(g => g.PrincipalID.Value);
            // For external users, the Graph object id comes from the Guid extracted from the login
            // name; all others use the principal's own Id.
            var principalsLookup = principals.ToDictionary(p => p.PrincipalID, p => new PrincipalLookupDataWithType(p.PrincipalType == PrincipalTypeEnum.ExternalUser ? UsernameUtilities.ExtractGuidFromLoginName(p.Name) : p.Id, p.PrincipalID, p.DisplayName, p.PrincipalType, p.ExternalUser));

            return new AadActionHelper()
            {
                GroupsLookup = groupLookup,
                PrincipalsLookup = principalsLookup,
                CurrentUserGroupPermissions = currentPermissions
            };
        }

        /// <summary>
        /// Joins the two identities a principal needs: Id is passed to Graph calls, and PrincipalID
        /// is passed to repository writes.
        /// </summary>
        private class PrincipalLookupDataWithType
        {
            public Guid? Id { get; set; }
            public int PrincipalID { get; set; }
            public string DisplayName { get; set; }
            public bool IsExternal { get; }
            public PrincipalLookupDataWithType(Guid? id, int principalID, string displayName, PrincipalTypeEnum principalType, bool isExternal)
            {
                Id = id;
                PrincipalID = principalID;
                DisplayName = displayName;
                PrincipalType = principalType;
                IsExternal = isExternal;
            }

            public PrincipalTypeEnum PrincipalType { get; set; }
        }

        /// <summary>
        /// Mutable state shared by all rows of one demote, promote or remove run; it is created
        /// fresh for each run.
        /// </summary>
        private class AadActionHelper
        {
            public Dictionary<int, SecurityGroupData> GroupsLookup { get; set; }
            public Dictionary<int, PrincipalLookupDataWithType> PrincipalsLookup { get; set; }
            public PointUserGroupPermissions CurrentUserGroupPermissions { get; set; }
            /// <summary>
            /// A set, so a group touched by several rows is recalculated only once.
            /// </summary>
            public HashSet<int> ConnectedUnifiedGroupIdsWhereOwnerHasChanged { get; private set; }
            /// <summary>
            /// Running row position used to number progress rows; guard paths advance it before
            /// reporting.
            /// </summary>
            public int MembersChanged { get; set; }
            /// <summary>
            /// Only ever set to true during a run; OnJobFinished reports Error when it is set.
            /// </summary>
            public bool HadErrors { get; set; }

            public AadActionHelper()
            {
                ConnectedUnifiedGroupIdsWhereOwnerHasChanged = new HashSet<int>();
            }
        }
    }
}
