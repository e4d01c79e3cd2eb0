/*
 * Manages who belongs to and who owns unified groups, applying each change through
 * _graphGroupManager and mirroring it in the repository's member and owner rows. Most entry points
 * first narrow the requested groups to those the current user's group permissions allow, resolve
 * the principals, then walk user/group pairs and send one progress update per pair. An
 * AlreadyInGroupException or NotInGroupException from the group manager is treated as an
 * already-applied change rather than a failure. Callers report OnJobStarted, then per-row
 * OnJobUpdated, then OnJobFinished. Afterwards, admin data and external-user counts are
 * recalculated for the connected sites touched, and failures there are only logged. The removal,
 * promotion and demotion paths share an ActionHelper holding lookups, a running counter, an error
 * flag and the touched site ids.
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
using MivaVex.SecurityManager.Base.Notifier.DTO.UnifiedGroupActions;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Models;
using MivaVex.SecurityManager.SPO.Graph;

namespace MivaVex.SecurityManager.Business.Governance
{
    /// <summary>
    /// Nothing from one call is kept in fields for the next; each operation builds its own locals
    /// or ActionHelper.
    /// </summary>
    public class UnifiedGroupManager : IUnifiedGroupManager
    {
        #region Constructors

        /// <summary>
        /// Stores the seven collaborators as given. No argument is checked for null, so a missing
        /// dependency shows up only when a method first uses it.
        /// </summary>
        public UnifiedGroupManager(
            IPointSecurityContext pointSecurityContext,
            IGraphGroupManager graphGroupManager,
            IUnifiedGroupsRepository groupsRepository,
            IPointRolesService pointRolesService,
            IPrincipalService principalService,
            ITaskRepository taskRepository,
            ISitesRepository sitesRepository)
        {
            this._pointSecurityContext = pointSecurityContext;
            this._graphGroupManager = graphGroupManager;
            this._groupsRepository = groupsRepository;
            this._pointRolesService = pointRolesService;
            this._principalService = principalService;
            this._taskRepository = taskRepository;
            this._sitesRepository = sitesRepository;
        }

        #endregion

        #region IUnifiedGroupManager methods

        /// <summary>
        /// This method can add principal and security groups to unified groups.
        /// </summary>
        /// <param name="addToGroupData"></param>
        /// <param name="progressNotifier"></param>
        /// <returns></returns>
        public async Task AddToGroup(AddToGroupDTO addToGroupData, IProgressNotifier progressNotifier)
        {
            // Read once and used twice: to filter the unified groups to act on, and further down
            // to report the groups that were filtered out.
            var currentUserGroupPermissions = this._pointSecurityContext.GetGroupPermissions(addToGroupData.TenantId);
            // Deferred query. Guid.Parse runs each time the sequence is enumerated (the repository
            // call and the Count below), and an Id that is not a GUID throws a FormatException
            // there.
            var unifiedGroupGuids = addToGroupData.Groups.Where(g => g.GroupType == SecurityGroupTypeEnum.UnifiedGroup).Select(g => Guid.Parse(g.Id));

            var dbUnifiedGroups = await this._groupsRepository.GetUnifiedGroupByGroupIdsAsync(addToGroupData.TenantId, unifiedGroupGuids);
            // Also deferred, so CanAccessObject is evaluated again on each enumeration. The groups
            // it excludes are reported as errors in the loop further down rather than silently
            // dropped.
            var unifiedGroupsWhereUserHasPermissions = dbUnifiedGroups.Where(ug => currentUserGroupPermissions.CanAccessObject(ug.ID));
            // Security and Falcon group types from the picker are handled together as security
            // groups. The list is materialised because it is counted and enumerated again.
            var peoplePickerSecurityGroups = addToGroupData.Groups.Where(g => g.GroupType == SecurityGroupTypeEnum.SecurityGroup || g.GroupType == SecurityGroupTypeEnum.FalconGroup).ToList();
            var securityGroupGuids = peoplePickerSecurityGroups.Select(g => Guid.Parse(g.Id));
            var dbSecurityGroups = (await this._principalService.GetSecurityGroupsPrincipals(addToGroupData.TenantId, securityGroupGuids)).ToList();
            // Only loaded security groups that have an Id go into the set. A picked group whose
            // GUID is not in it counts as not connected and is reported as an error for each user.
            var dbSecurityGroupsGuids = new HashSet<Guid>(dbSecurityGroups.Where(g => g.Id.HasValue).Select(g => g.Id.Value));
            var nonConnectedGroups = peoplePickerSecurityGroups.Where(ppg => !dbSecurityGroupsGuids.Contains(Guid.Parse(ppg.Id))).ToList();

            var principals = await this._principalService.GetAllPrincipals(addToGroupData.TenantId, addToGroupData.Users);
            // The expected total is users times requested groups. For example, 3 users with 2
            // unified groups and 1 security group gives 9. It counts requested unified ids, not
            // only permitted ones, and inaccessible groups are reported per user below.
            progressNotifier.OnJobStarted(new Base.Notifier.DTO.InitialEntityDTO(principals.Count() * (unifiedGroupGuids.Count() + peoplePickerSecurityGroups.Count())));

            // Unified groups are handled first. The counter value returned, one per user/group
            // pair tried, is handed to the security group step as updatedMembers.
            var (hadErrorsUnified, updatedMembers) = await addMembersInternal(principals, unifiedGroupsWhereUserHasPermissions, progressNotifier, addToGroupData.AddOwners);
            var securityGroupsUtility = new SecurityGroupsUtility(this._graphGroupManager, this._groupsRepository);
            var hadErrorsSecurity = await securityGroupsUtility.AddMembersToSecurityGroup(principals, dbSecurityGroups, progressNotifier, addToGroupData.AddOwners, updatedMembers);
            // Any picked security group not found in the repository marks the whole job as
            // finished with errors.
            var hadNonConnectedSecurityGroups = nonConnectedGroups.Any();

            // Groups loaded from the repository but filtered out by permissions get one error
            // update per user, with membersAffected 0, and flag the unified part as failed.
            foreach (var group in dbUnifiedGroups)
            {
                if (currentUserGroupPermissions.CanAccessObject(group.ID) == false)
                {
                    foreach (var user in principals)
                    {
                        var memberDetails = new UnifiedGroupMemberEntityDTO(
                            user.PrincipalID,
                            user.DisplayName,
                            group.ID,
                            group.Title,
                            addToGroupData.AddOwners ? UnifiedGroupMemberTypeEnum.Owner : UnifiedGroupMemberTypeEnum.Member,
                            0)
                        {
                            LoadingStepStatus = LoadingStepStatusEnum.Error
                        };
                        progressNotifier.OnJobUpdated(memberDetails);
                    }
                    hadErrorsUnified = true;
                }
            }
            // Non-connected groups have no database id, so 0 is passed as the group id and the
            // role is Unknown. The error message carries the group's display name.
            foreach (var group in nonConnectedGroups)
            {
                foreach (var user in principals)
                {
                    var memberDetails = new UnifiedGroupMemberEntityDTO(
                        user.PrincipalID,
                        user.DisplayName,
                        0,
                        group.DisplayName,
                        UnifiedGroupMemberTypeEnum.Unknown)
                    {
                        IsAddAction = true,
                        LoadingStepStatus = LoadingStepStatusEnum.Error,
                        ErrorMessage = "Can't add users to " + group.DisplayName
                    };
                    progressNotifier?.OnJobUpdated(memberDetails);
                }
            }

            // Recalculates for every connected site of the permitted groups, even when some adds
            // failed. Errors are logged inside calculateRbsAsync and do not change the job state.
            await this.calculateRbsAsync(
                unifiedGroupsWhereUserHasPermissions.Where(g => g.ConnectedSiteCollectionID.HasValue).Select(x => x.ConnectedSiteCollectionID.Value),
                "Failed to calculate new RBS data after adding user to group");
            // External-user counts are refreshed only when at least one added principal is
            // external.
            if (principals.Any(x => x.ExternalUser))
            {
                await this.calculateExternalUsers(
                    unifiedGroupsWhereUserHasPermissions.Where(g => g.ConnectedSiteCollectionID.HasValue).Select(x => x.ConnectedSiteCollectionID.Value));
            }
            // Finishes with errors if any of these happened: a unified add failed, an inaccessible
            // unified group was requested, a security group add failed, or a picked security group
            // was not connected.
            progressNotifier.OnJobFinished(null,
                (hadErrorsUnified || hadErrorsSecurity || hadNonConnectedSecurityGroups) ? ProgressActionStateEnum.FinishedWithErrors : ProgressActionStateEnum.Done);
        }

        /// <summary>
        /// Resolves picker entries to principals and forwards them to the overload below. Only
        /// EnsuredPrincipals are passed on, so entries that could not be ensured get no progress
        /// update here.
        /// </summary>
        public async Task AddMembers(AddMembersDTO addMembersData, IProgressNotifier progressNotifier)
        {
            // Keeps only the requested group ids the current user has permission for. Requested
            // groups outside that set are not loaded and produce no update.
            var groupIds = this._pointSecurityContext.GetGroupPermissions(addMembersData.TenantId)
                .IntersectWith(addMembersData.Groups);
            var unifiedGroups = await this._groupsRepository.GetUnifiedGroupsByTenantIdAsync(addMembersData.TenantId, groupIds);

            var result = await this._principalService.EnsurePeoplePickerPrincipals(addMembersData.TenantId, addMembersData.Users);

            await this.AddMembers(result.EnsuredPrincipals, unifiedGroups, progressNotifier, addMembersData.AddOwners);
        }

        /// <summary>
        /// The notifier may be null here, since every call on it uses the null-conditional
        /// operator. The expected total is users times groups, matching the one update per pair
        /// that addMembersInternal sends.
        /// </summary>
        public async Task AddMembers(IEnumerable<PrincipalInfo> users, IEnumerable<UnifiedGroupData> groups, IProgressNotifier progressNotifier, bool addOwners)
        {
            progressNotifier?.OnJobStarted(new Base.Notifier.DTO.InitialEntityDTO(users.Count() * groups.Count()));

            var (hadErrors, _) = await this.addMembersInternal(users, groups, progressNotifier, addOwners);

            // Recalculation covers all connected sites of the given groups, whether or not each
            // add succeeded.
            await this.calculateRbsAsync(
                groups.Where(g => g.ConnectedSiteCollectionID.HasValue).Select(x => x.ConnectedSiteCollectionID.Value),
                "Failed to calculate new RBS data after changing member from unified groups");

            if (users.Any(x => x.ExternalUser))
            {
                await this.calculateExternalUsers(
                    groups.Where(g => g.ConnectedSiteCollectionID.HasValue).Select(x => x.ConnectedSiteCollectionID.Value));
            }

            progressNotifier?.OnJobFinished(null, hadErrors ? ProgressActionStateEnum.FinishedWithErrors : ProgressActionStateEnum.Done);
        }

        /// <summary>
        /// One update is expected per selected row, but rows with an unresolved principal or an
        /// Unknown role send none.
        /// </summary>
        public async Task RemoveGroupMembers(UnifiedGroupMemberDTO removeFromGroupData, IProgressNotifier progressNotifier)
        {
            progressNotifier?.OnJobStarted(new Base.Notifier.DTO.InitialEntityDTO(removeFromGroupData.Principals.Count));

            var helper = await this.removeGroupMembersInternal(removeFromGroupData, progressNotifier);

            // The job is reported finished before the recalculations below, so the notifier's
            // final state neither waits for nor reflects them.
            progressNotifier?.OnJobFinished(null, helper.HadErrors ? ProgressActionStateEnum.FinishedWithErrors : ProgressActionStateEnum.Done);

            // Only sites whose group actually lost an owner are recalculated, because
            // OwnerChangedScIds is filled only in the owner branch of removeGroupMembersInternal.
            await this.calculateRbsAsync(helper.OwnerChangedScIds, "Failed to calculate new RBS data after removing users from unified groups");
            // When any resolved principal is external, counts are refreshed for every resolved
            // group with a connected site, not only for the pairs that changed.
            if (helper.PrincipalsLookup.Values.Any(x => x.IsExternal))
            {
                await this.calculateExternalUsers(
                    helper.GroupsLookup.Values.Where(x => x.ConnectedSiteCollectionID.HasValue).Select(x => x.ConnectedSiteCollectionID.Value));
            }
        }

        /// <summary>
        /// Makes each selected member an owner of the given group. The notifier is required here
        /// because it is called without a null check.
        /// </summary>
        public async Task PromoteGroupMembersToOwners(UnifiedGroupMemberDTO selectedPrincipals, IProgressNotifier progressNotifier)
        {
            progressNotifier.OnJobStarted(new Base.Notifier.DTO.InitialEntityDTO(selectedPrincipals.Principals.Count));
            var helper = await this.getActionHelperAsync(selectedPrincipals);

            // Rows are processed in group id order. MembersChanged is the running counter shown as
            // membersAffected, and it also advances for skipped rows.
            foreach (var selectedPrincipal in selectedPrincipals.Principals.OrderBy(p => p.GroupDatabaseId))
            {
                // A principal that could not be loaded is skipped without any progress update.
                if (!helper.PrincipalsLookup.TryGetValue(selectedPrincipal.PrincipalDatabaseId, out var userData))
                {
                    helper.MembersChanged++;
                    continue;
                }

                // A group missing from the lookup was either not found or not permitted for the
                // current user. onNotExecutable reports it and sets HadErrors.
                if (!helper.GroupsLookup.TryGetValue(selectedPrincipal.GroupDatabaseId, out UnifiedGroupData groupInfo))
                {
                    helper.MembersChanged++;
                    await this.onNotExecutable(helper, progressNotifier, selectedPrincipal, userData);
                    continue;
                }

                // The reported role is Member, and membersAffected is one past the current
                // counter.
                var memberDetails = new UnifiedGroupMemberEntityDTO(
                    groupMemberPrincipalID: selectedPrincipal.PrincipalDatabaseId,
                    displayName: userData.DisplayName,
                    unifiedGroupID: groupInfo.ID,
                    groupTitle: groupInfo.Title,
                    roleType: UnifiedGroupMemberTypeEnum.Member,
                    membersAffected: helper.MembersChanged + 1);

                try
                {
                    // Ownership is added through the group manager first. The repository owner row
                    // is written only when the group has an owners principal, and the connected
                    // site is then recorded for recalculation.
                    await _graphGroupManager.AddOwner(groupInfo.GroupObjectID.ToString(), userData.Id);
                    if (groupInfo.OwnersPrincipalID.HasValue)
                    {
                        await _groupsRepository.AddGroupOwner(groupInfo.OwnersPrincipalID.Value, selectedPrincipal.PrincipalDatabaseId);
                    }
                    if (groupInfo.ConnectedSiteCollectionID.HasValue)
                    {
                        helper.OwnerChangedScIds.Add((int)groupInfo.ConnectedSiteCollectionID);
                    }
                }
                catch (AlreadyInGroupException)
                {
                    // Already an owner on the group manager side: the repository row is still
                    // written and the site recorded, so local data catches up without an error
                    // being reported.
                    if (groupInfo.OwnersPrincipalID.HasValue)
                    {
                        await _groupsRepository.AddGroupOwner(groupInfo.OwnersPrincipalID.Value, selectedPrincipal.PrincipalDatabaseId);
                    }
                    if (groupInfo.ConnectedSiteCollectionID.HasValue)
                    {
                        helper.OwnerChangedScIds.Add((int)groupInfo.ConnectedSiteCollectionID);
                    }
                }
                catch (Exception e)
                {
                    // Any other failure marks this row and the job as errored. This row then does
                    // not record its site.
                    helper.HadErrors = true;
                    LogManager.WriteException(e, "Failed to promote member to group owner.");
                    memberDetails.LoadingStepStatus = LoadingStepStatusEnum.Error;
                    memberDetails.ErrorMessage = e.Message;
                }
                finally
                {
                    progressNotifier.OnJobUpdated(memberDetails);
                    // The counter advances only for rows whose selected role lacks the Owner flag.
                    // For example, rows member, owner, member report membersAffected 1, 2, 2 and
                    // leave MembersChanged at 2.
                    if (!selectedPrincipal.RoleType.HasFlag(UnifiedGroupMemberTypeEnum.Owner))
                    {
                        helper.MembersChanged++;
                    }
                }
            }
            // Recalculates using the deduplicated site ids of groups that gained an owner, then
            // finishes the job.
            await this.calculateRbsAsync(helper.OwnerChangedScIds, "Failed to calculate new RBS data after removing users from unified groups");
            progressNotifier.OnJobFinished(null, helper.HadErrors ? ProgressActionStateEnum.FinishedWithErrors : ProgressActionStateEnum.Done);
        }

        /// <summary>
        /// Demotes each selected owner to member in two independent steps per row: remove
        /// ownership, then add membership. A failure in the first step does not stop the second.
        /// </summary>
        public async Task ChangeToMember(UnifiedGroupMemberDTO selectedPrincipals, IProgressNotifier progressNotifier)
        {
            progressNotifier.OnJobStarted(new Base.Notifier.DTO.InitialEntityDTO(selectedPrincipals.Principals.Count));
            var helper = await this.getActionHelperAsync(selectedPrincipals);

            foreach (var selectedPrincipal in selectedPrincipals.Principals.OrderBy(p => p.GroupDatabaseId))
            {
                if (!helper.PrincipalsLookup.TryGetValue(selectedPrincipal.PrincipalDatabaseId, out var memberInfo))
                {
                    helper.MembersChanged++;
                    continue;
                }

                if (!helper.GroupsLookup.TryGetValue(selectedPrincipal.GroupDatabaseId, out UnifiedGroupData groupInfo))
                {
                    helper.MembersChanged++;

                    await this.onNotExecutable(helper, progressNotifier, selectedPrincipal, memberInfo);
                    continue;
                };

                var memberDetails = new ChangeGroupMemberDTO(
                    memberInfo.PrincipalID,
                    memberInfo.DisplayName,
                    groupInfo.ID,
                    groupInfo.Title,
                    UnifiedGroupMemberTypeEnum.Member,
                    helper.MembersChanged + 1);
                // Counts this row's failed steps (0 to 2). It decides below whether the site needs
                // recalculation.
                var actionErrorCount = 0;
                try
                {
                    // Set before the call and reset to false only in the generic catch. It ends
                    // true on success, or when the group manager reports the user was not an
                    // owner.
                    memberDetails.IsRemovedAsOwner = true;
                    await _graphGroupManager.RemoveOwner(groupInfo.GroupObjectID.ToString(), memberInfo.Id);

                    if (groupInfo.OwnersPrincipalID.HasValue)
                    {
                        await _groupsRepository.RemoveGroupOwnership(groupInfo.OwnersPrincipalID.Value, memberInfo.PrincipalID);
                    }
                }
                catch (NotInGroupException)
                {
                    // Not an owner on the group manager side: the repository ownership row is
                    // still removed so local data matches.
                    if (groupInfo.OwnersPrincipalID.HasValue)
                    {
                        await _groupsRepository.RemoveGroupOwnership(groupInfo.OwnersPrincipalID.Value, memberInfo.PrincipalID);
                    }
                }
                catch (Exception e)
                {
                    actionErrorCount++;
                    helper.HadErrors = true;
                    LogManager.WriteException(e, "Failed to remove user from group owners.");
                    memberDetails.LoadingStepStatus = LoadingStepStatusEnum.Error;
                    // A trailing space is added so that a second step's message, appended below,
                    // stays separated from this one.
                    memberDetails.ErrorMessage = e.Message + " ";
                    memberDetails.IsRemovedAsOwner = false;
                }

                try
                {
                    // Same pattern as ownership: true unless the generic catch below resets it.
                    memberDetails.IsAddedAsMember = true;
                    await _graphGroupManager.AddMember(groupInfo.GroupObjectID.ToString(), memberInfo.Id);

                    if (groupInfo.MembersPrincipalID.HasValue)
                    {
                        await _groupsRepository.AddGroupMember(groupInfo.MembersPrincipalID.Value, memberInfo.PrincipalID);
                    }
                }
                catch (AlreadyInGroupException)
                {
                    // Already a member on the group manager side: only the repository membership
                    // row is written.
                    if (groupInfo.MembersPrincipalID.HasValue)
                    {
                        await _groupsRepository.AddGroupMember(groupInfo.MembersPrincipalID.Value, memberInfo.PrincipalID);
                    }
                }
                catch (Exception e)
                {
                    actionErrorCount++;
                    helper.HadErrors = true;
                    LogManager.WriteException(e, "Failed to add user to group members.");
                    memberDetails.LoadingStepStatus = LoadingStepStatusEnum.Error;
                    // Appends to any message from the ownership step instead of replacing it.
                    memberDetails.ErrorMessage += e.Message;
                    memberDetails.IsAddedAsMember = false;
                }
                progressNotifier.OnJobUpdated(memberDetails);
                // The site is recorded when at least one of the two steps succeeded. Only a row
                // where both failed is left out of recalculation.
                if (actionErrorCount < 2)
                {
                    if (groupInfo.ConnectedSiteCollectionID.HasValue)
                    {
                        helper.OwnerChangedScIds.Add((int)groupInfo.ConnectedSiteCollectionID);
                    }
                }
            }
            await this.calculateRbsAsync(helper.OwnerChangedScIds, "Failed to calculate new RBS data after changing member from unified groups");
            progressNotifier.OnJobFinished(null, helper.HadErrors ? ProgressActionStateEnum.FinishedWithErrors : ProgressActionStateEnum.Done);
        }

        /// <summary>
        /// Replaces one group's owner list with the picked owners. It adds those not yet owners,
        /// demotes owners no longer listed, and leaves unchanged owners alone. For example, current
        /// owners {1, 2} and picked {2, 3} add 3, demote 1 and leave 2.
        /// </summary>
        public async Task ChangeOwners(ChangeOwnersDTO ownersData, IProgressNotifier progressNotifier)
        {
            progressNotifier.OnJobStarted(new Base.Notifier.DTO.InitialEntityDTO(ownersData.Owners.Count));

            var userGroupPermissions = this._pointSecurityContext.GetGroupPermissions(ownersData.TenantId);
            // Both the group load and the current-owner query below use this permitted set rather
            // than the raw group id.
            var intersectedPermissions = userGroupPermissions.IntersectWith(new[] { ownersData.GroupDbId });

            var group = await this._groupsRepository.GetUnifiedGroupsByTenantIdAsync(ownersData.TenantId, intersectedPermissions);
            var currentOwnersDbTask = this._groupsRepository.GetGroupOwner(intersectedPermissions, CancellationToken.None);
            var newGroupOwnersTask = this._principalService.EnsurePeoplePickerPrincipals(ownersData.TenantId, ownersData.Owners);
            // Loading current owners and ensuring the picked principals are independent, so they
            // run concurrently. Result is read only after WhenAll, so it does not block.
            await Task.WhenAll(currentOwnersDbTask, newGroupOwnersTask);
            var currentOwners = currentOwnersDbTask.Result.ToList();
            var newGroupOwners = newGroupOwnersTask.Result;
            // If any picked owner could not be ensured, the job ends with Error before any change
            // is made in this method.
            if (newGroupOwners.HasPrincipalsThatFailedToEnsure)
            {
                var error = new Exception(AppResources.PermissionManagement.NotSyncedUsersError);
                progressNotifier.OnJobFinished(error, ProgressActionStateEnum.Error);
                return;
            }
            var currentOwnersSet = new HashSet<int>(currentOwners.Select(y => y.PrincipalId));
            var newOwnersSet = new HashSet<int>(newGroupOwners.EnsuredPrincipals.Select(y => y.PrincipalID));

            // Add new owners
            var ownersToAdd = newGroupOwners.EnsuredPrincipals.Where(x => !currentOwnersSet.Contains(x.PrincipalID)).ToList();
            // New owners go through the owner path of addMembersInternal, which also adds them as
            // members first.
            var (errorsAddingOwners, _) = await this.addMembersInternal(ownersToAdd, group, progressNotifier, true);

            // Remove owners that arn't anymore
            var ownersToRemove = currentOwners
                .Where(x => !newOwnersSet.Contains(x.PrincipalId))
                .Select(x => new UnifiedGroupUserRole()
                {
                    GroupDatabaseId = x.GroupId,
                    PrincipalDatabaseId = x.PrincipalId,
                    RoleType = UnifiedGroupMemberTypeEnum.Owner
                }).ToList();
            // Owners to drop are wrapped in the removal DTO, so getActionHelperAsync's lookups and
            // permission filtering apply to them as well.
            var unifiedGroupMember = new UnifiedGroupMemberDTO()
            {
                Principals = ownersToRemove,
                TenantId = ownersData.TenantId,
                Url = ownersData.Url
            };
            // keepOwnersInMembers makes each dropped owner lose only ownership and stay a member
            // of the group.
            var helper = await this.removeGroupMembersInternal(unifiedGroupMember, progressNotifier, keepOwnersInMembers: true);

            // Recalculates for the group's connected site whether or not anything was actually
            // added or removed.
            await this.calculateRbsAsync(group.Where(g => g.ConnectedSiteCollectionID.HasValue).Select(g => g.ConnectedSiteCollectionID.Value),
                "Failed to calculate new RBS data after changing owners from unified groups");
            if (helper.PrincipalsLookup.Values.Any(x => x.IsExternal))
            {
                await this.calculateExternalUsers(
                    helper.GroupsLookup.Values.Where(x => x.ConnectedSiteCollectionID.HasValue).Select(x => x.ConnectedSiteCollectionID.Value));
            }

            // Role types are fetched once and passed only to the active permissions review add
            // step.
            var roleTypes = this._pointRolesService.GetRolesWithAccessForPointCollaborators(null);
            // Only groups with a connected site have review tasks to update. Each such site gets
            // the same distinct add and remove lists in both the active permissions review and the
            // inactive content review.
            foreach (var g in group)
            {
                if (!g.ConnectedSiteCollectionID.HasValue)
                {
                    continue;
                }
                var tenantId = g.TenantID;
                var siteId = g.ConnectedSiteCollectionID.Value;

                var ownersToAddIds = ownersToAdd.Select(o => o.PrincipalID).Distinct();
                var ownersToRemoveIds = ownersToRemove.Select(o => o.PrincipalDatabaseId).Distinct();
                // Passed as the removal time for active permissions review entries.
                var now = DateTime.UtcNow;
                await this._taskRepository.AddSiteOwnersToActivePermissionsReview(tenantId, siteId, ownersToAddIds, roleTypes);
                await this._taskRepository.RemoveSiteOwnersFromActivePermissionsReview(tenantId, siteId, ownersToRemoveIds, now);

                await this._taskRepository.AddSiteOwnersToInactiveContentReview(tenantId, siteId, ownersToAddIds);
                await this._taskRepository.RemoveSiteOwnersFromInactiveContentReview(tenantId, siteId, ownersToRemoveIds);
            }

            // Errors from the add step or the demotion step mark the job as finished with errors.
            // Recalculation failures are only logged and do not affect this state.
            progressNotifier.OnJobFinished(null, (errorsAddingOwners || helper.HadErrors) ? ProgressActionStateEnum.FinishedWithErrors : ProgressActionStateEnum.Done);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Reports a row whose group could not be resolved and always marks the helper as errored.
        /// The group is loaded by id directly, outside the permission filter, only for its title,
        /// and that load is skipped when there is no notifier. membersAffected is the counter as
        /// already advanced by the caller.
        /// </summary>
        private async Task onNotExecutable(ActionHelper helper, IProgressNotifier progressNotifier, UnifiedGroupUserRole removeUserData, PrincipalLookupData memberInfo)
        {
            if (progressNotifier != null)
            {
                var groupInfo = await this._groupsRepository.GetUnifiedGroupByIdAsync(removeUserData.GroupDatabaseId);

                progressNotifier.OnJobUpdated(new UnifiedGroupMemberEntityDTO(
                    removeUserData.PrincipalDatabaseId,
                    memberInfo.DisplayName,
                    removeUserData.GroupDatabaseId,
                    groupInfo.Title,
                    removeUserData.RoleType,
                    helper.MembersChanged)
                {
                    LoadingStepStatus = LoadingStepStatusEnum.Error
                });
            }
            helper.HadErrors = true;
        }

        /// <summary>
        /// Tries every group/user pair, group by group, and sends exactly one progress update per
        /// pair. Returns whether any pair failed and how many were tried; for example, 2 groups and
        /// 3 users give counters 1 to 6 and return 6. An empty users or groups sequence returns
        /// (false, 0).
        /// </summary>
        private async Task<(bool hadErrors, int updatedMembers)> addMembersInternal(
            IEnumerable<PrincipalInfo> users,
            IEnumerable<UnifiedGroupData> groups,
            IProgressNotifier progressNotifier,
            bool addOwners)
        {
            var hadErrors = false;
            int membersChanged = 0;
            foreach (var group in groups)
            {
                foreach (var user in users)
                {
                    // The counter is pre-incremented, so the first pair reports 1.
                    var memberDetails = new UnifiedGroupMemberEntityDTO(
                        user.PrincipalID,
                        user.DisplayName,
                        group.ID,
                        group.Title,
                        addOwners ? UnifiedGroupMemberTypeEnum.Owner : UnifiedGroupMemberTypeEnum.Member,
                        ++membersChanged)
                    {
                        IsAddAction = true
                    };

                    try
                    {
                        // The owner path also makes the user a member first, and an existing
                        // membership there is tolerated.
                        if (addOwners)
                        {
                            var exists = false;
                            try
                            {
                                await this._graphGroupManager.AddMember(group.GroupObjectID.ToString(), user.Id);
                            }
                            catch (AlreadyInGroupException)
                            {
                                exists = true;
                            }

                            // The repository membership row is written only when the group manager
                            // add actually happened.
                            if (!exists && group.MembersPrincipalID.HasValue)
                            {
                                await this._groupsRepository.AddGroupMember(group.MembersPrincipalID.Value, user.PrincipalID);
                            }

                            // AddOwner is not wrapped, so an AlreadyInGroupException here reaches
                            // the outer catch and the pair is reported as Processed. Any
                            // membership added above is kept either way.
                            await this._graphGroupManager.AddOwner(group.GroupObjectID.ToString(), user.Id);
                            if (group.OwnersPrincipalID.HasValue)
                            {
                                await this._groupsRepository.AddGroupOwner(group.OwnersPrincipalID.Value, user.PrincipalID);
                            }
                        }
                        else
                        {
                            // For plain members, an existing membership also lands in the outer
                            // catch, and the repository row is then not written.
                            await this._graphGroupManager.AddMember(group.GroupObjectID.ToString(), user.Id);
                            if (group.MembersPrincipalID.HasValue)
                            {
                                await this._groupsRepository.AddGroupMember(group.MembersPrincipalID.Value, user.PrincipalID);
                            }
                        }
                        progressNotifier?.OnJobUpdated(memberDetails);
                    }
                    catch (AlreadyInGroupException e)
                    {
                        // Already being in the group counts as processed rather than an error, and
                        // leaves hadErrors unchanged. The exception message is still shown.
                        memberDetails.LoadingStepStatus = LoadingStepStatusEnum.Processed;
                        memberDetails.ErrorMessage = e.Message;
                        progressNotifier?.OnJobUpdated(memberDetails);
                    }
                    catch (Exception e)
                    {
                        memberDetails.LoadingStepStatus = LoadingStepStatusEnum.Error;
                        memberDetails.ErrorMessage = e.Message;
                        hadErrors = true;
                        progressNotifier?.OnJobUpdated(memberDetails);
                    }
                }
            }
            return (hadErrors, membersChanged);
        }

        /// <summary>
        /// Removes membership and/or ownership for each row and returns the helper, so callers can
        /// read HadErrors, the touched site ids and the lookups.
        /// </summary>
        private async Task<ActionHelper> removeGroupMembersInternal(UnifiedGroupMemberDTO removeFromGroupData, IProgressNotifier progressNotifier, bool keepOwnersInMembers = false)
        {
            var helper = await this.getActionHelperAsync(removeFromGroupData);

            // Rows are handled one at a time in group id order.
            foreach (var removeUserData in removeFromGroupData.Principals.OrderBy(p => p.GroupDatabaseId))
            {
                if (!helper.PrincipalsLookup.TryGetValue(removeUserData.PrincipalDatabaseId, out var memberInfo))
                {
                    helper.MembersChanged++;
                    continue;
                }

                if (!helper.GroupsLookup.TryGetValue(removeUserData.GroupDatabaseId, out UnifiedGroupData groupInfo))
                {
                    helper.MembersChanged++;
                    await this.onNotExecutable(helper, progressNotifier, removeUserData, memberInfo);
                    continue;
                }

                // Rows with role Unknown are ignored entirely: no group manager call, no update
                // and no counter change.
                if (removeUserData.RoleType != UnifiedGroupMemberTypeEnum.Unknown)
                {
                    var groupGuid = groupInfo.GroupObjectID.ToString();
                    var memberDetails = new UnifiedGroupMemberEntityDTO(
                        groupMemberPrincipalID: removeUserData.PrincipalDatabaseId,
                        displayName: memberInfo.DisplayName,
                        unifiedGroupID: removeUserData.GroupDatabaseId,
                        groupTitle: groupInfo.Title,
                        roleType: removeUserData.RoleType,
                        membersAffected: helper.MembersChanged + 1);


                    // HasFlag is true for any role value that includes the Owner bits.
                    var isOwner = removeUserData.RoleType.HasFlag(UnifiedGroupMemberTypeEnum.Owner);
                    // Membership is always removed for non-owners, and for owners unless
                    // keepOwnersInMembers is set.
                    if (isOwner == false || (isOwner == true && keepOwnersInMembers == false))
                    {
                        // RoleType is set per step, so an owner row ends up reported as Owner, the
                        // last step run.
                        memberDetails.RoleType = UnifiedGroupMemberTypeEnum.Member;
                        try
                        {
                            await _graphGroupManager.RemoveMember(groupGuid, memberInfo.Id);
                            if (groupInfo.MembersPrincipalID.HasValue)
                            {
                                await _groupsRepository.RemoveGroupMembership(groupInfo.MembersPrincipalID.Value, removeUserData.PrincipalDatabaseId);
                            }
                        }
                        catch (NotInGroupException e)
                        {
                            // Not a member on the group manager side: the repository row is still
                            // removed, and the row counts as processed with the message.
                            if (groupInfo.MembersPrincipalID.HasValue)
                            {
                                await _groupsRepository.RemoveGroupMembership(groupInfo.MembersPrincipalID.Value, removeUserData.PrincipalDatabaseId);
                            }
                            memberDetails.LoadingStepStatus = LoadingStepStatusEnum.Processed;
                            memberDetails.ErrorMessage = e.Message;
                        }
                        catch (Exception e)
                        {
                            helper.HadErrors = true;
                            LogManager.WriteException(e, "Failed to remove member from unified group");
                            memberDetails.LoadingStepStatus = LoadingStepStatusEnum.Error;
                            memberDetails.ErrorMessage = e.Message;
                        }
                    }

                    if (isOwner)
                    {
                        memberDetails.RoleType = UnifiedGroupMemberTypeEnum.Owner;
                        try
                        {
                            // The site id is recorded only when the group has an owners principal,
                            // so an owner removal with no local owners row triggers no
                            // recalculation.
                            await _graphGroupManager.RemoveOwner(groupGuid, memberInfo.Id);
                            if (groupInfo.OwnersPrincipalID.HasValue)
                            {
                                await _groupsRepository.RemoveGroupOwnership(groupInfo.OwnersPrincipalID.Value, removeUserData.PrincipalDatabaseId);
                                if (groupInfo.ConnectedSiteCollectionID.HasValue)
                                {
                                    helper.OwnerChangedScIds.Add((int)groupInfo.ConnectedSiteCollectionID);
                                }
                            }
                        }
                        catch (NotInGroupException)
                        {
                            if (groupInfo.OwnersPrincipalID.HasValue)
                            {
                                await _groupsRepository.RemoveGroupOwnership(groupInfo.OwnersPrincipalID.Value, removeUserData.PrincipalDatabaseId);
                                if (groupInfo.ConnectedSiteCollectionID.HasValue)
                                {
                                    helper.OwnerChangedScIds.Add((int)groupInfo.ConnectedSiteCollectionID);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // If both steps fail, this message replaces the one from the
                            // membership step.
                            helper.HadErrors = true;
                            LogManager.WriteException(e, "Failed to remove owner from unified group");
                            memberDetails.LoadingStepStatus = LoadingStepStatusEnum.Error;
                            memberDetails.ErrorMessage = e.Message;
                        }
                    }

                    // Exactly one update is sent per processed row, after both steps, and then the
                    // counter advances.
                    progressNotifier?.OnJobUpdated(memberDetails);
                    helper.MembersChanged++;
                }
            }

            return helper;
        }

        /// <summary>
        /// Materialises the site ids once and does nothing for an empty list. It recalculates admin
        /// data for all sites concurrently, then external users for all sites concurrently,
        /// starting the second batch only after the first completes. Any failure, including one
        /// that skips the second batch, is only logged as a warning with the caller's message, and
        /// the external counts computed here are not stored.
        /// </summary>
        private async Task calculateRbsAsync(IEnumerable<int> ownerChangedScIds, string errorMessage)
        {
            var ownerChangedScIdsList = ownerChangedScIds.ToList();
            if (ownerChangedScIdsList.Any())
            {
                try
                {
                    await Task.WhenAll(ownerChangedScIdsList.Select(this._pointRolesService.CalculateAndSetAdminDataForSite));
                    // calculate external user permissions
                    await Task.WhenAll(ownerChangedScIdsList.Select(this._pointRolesService.CalculateExternalUsersOnSite));
                }
                catch (Exception e)
                {
                    LogManager.WriteWarning(e, errorMessage, sendToAppInsights: true);
                }
            }
        }

        /// <summary>
        /// Walks the sites one after another, computing each site's external-user count and storing
        /// it. The try covers the whole loop, so the first failure stops the remaining sites and is
        /// logged as a warning. A site id that appears twice is processed twice.
        /// </summary>
        private async Task calculateExternalUsers(IEnumerable<int> affectedSiteIds)
        {
            try
            {
                foreach (var siteID in affectedSiteIds)
                {
                    var nrFound = await this._pointRolesService.CalculateExternalUsersOnSite(siteID);
                    await this._sitesRepository.UpdateNumberOfExternalUsersOnSite(siteID, nrFound, CancellationToken.None);
                }
            }
            catch (Exception exc)
            {
                LogManager.WriteWarning(exc, "Failed to recalculate external users", true);
            }
        }

        /// <summary>
        /// Gets a list of realted information about the interval and internal state of the performed action.
        /// </summary>
        /// <param name="groupDto">Contains the distinct list of UNIFIED group IDs</param>
        /// <returns></returns>
        private async Task<ActionHelper> getActionHelperAsync(UnifiedGroupMemberDTO groupDto)
        {
            var groupIds = groupDto.Principals.Select(rm => rm.GroupDatabaseId).Distinct();
            var intersectedPermissions = this._pointSecurityContext
                .GetGroupPermissions(groupDto.TenantId)
                .IntersectWith(groupIds);
            var groups = await this._groupsRepository.GetUnifiedGroupsByTenantIdAsync(groupDto.TenantId, intersectedPermissions);
            var principals = await this._principalService.GetAllPrincipals(groupDto.TenantId, groupDto.Principals.Select(p => p.PrincipalDatabaseId).Distinct().ToList());

            // ToDictionary throws on a duplicate key, so the loaded ids must be unique. A group or
            // principal that was not returned is simply absent from its lookup.
            var groupLookup = groups.ToDictionary(g => g.ID, g => g);
            var principalLookup = principals.ToDictionary(p => p.PrincipalID, p => new PrincipalLookupData(
                p.Id,
                p.PrincipalID,
                p.DisplayName,
                p.ExternalUser
            ));

            return new ActionHelper
            {
                GroupsLookup = groupLookup,
                PrincipalsLookup = principalLookup
            };
        }

        /// <summary>
        /// Id is the value passed to _graphGroupManager calls, while PrincipalID is the repository
        /// key used for local rows and for the lookup. IsExternal drives the external-user
        /// recalculation.
        /// </summary>
        internal class PrincipalLookupData
        {
            public PrincipalLookupData(Guid? id, int principalID, string displayName, bool isExternal)
            {
                this.Id = id;
                this.PrincipalID = principalID;
                this.DisplayName = displayName;
                this.IsExternal = isExternal;
            }
            public Guid? Id { get; set; }
            public int PrincipalID { get; set; }
            public string DisplayName { get; set; }
            public bool IsExternal { get; set; }
        }

        /// <summary>
        /// Mutable state carried through one operation's loop: lookups built once, MembersChanged
        /// as the running counter, and HadErrors set by any failed row. OwnerChangedScIds is a set,
        /// so each site is recalculated once however many rows touch it.
        /// </summary>
        internal class ActionHelper
        {
            public ActionHelper() { }
            public Dictionary<int, UnifiedGroupData> GroupsLookup { get; set; }
            public Dictionary<int, PrincipalLookupData> PrincipalsLookup { get; set; }
            public int MembersChanged { get; set; }
            public bool HadErrors { get; set; }
            public HashSet<int> OwnerChangedScIds = new HashSet<int>();
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Set once in the constructor and shared by all operations.
        /// </summary>
        private readonly IPointSecurityContext _pointSecurityContext;
        private readonly IGraphGroupManager _graphGroupManager;
        private readonly IUnifiedGroupsRepository _groupsRepository;
        private readonly IPointRolesService _pointRolesService;
        private readonly IPrincipalService _principalService;
        private readonly ITaskRepository _taskRepository;
        private readonly ISitesRepository _sitesRepository;

        #endregion
    }
}
