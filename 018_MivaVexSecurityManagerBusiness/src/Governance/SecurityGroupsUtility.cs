/*
 * Adds every given user to every given security group, both through the Graph group manager and in
 * the unified groups repository, optionally also as owners. Groups form the outer loop and users
 * the inner one, and each pair gets its own increasing sequence number and progress DTO. A
 * per-pair helper picks the member-only or member-and-owner path. It turns any exception into an
 * ERROR notification and a true result. An already-in-group answer from Graph is not treated as a
 * failure: the DTO is marked INPROGRESS with that message and the repository is still updated.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.Notifier.DTO.UnifiedGroupActions;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.SPO.Graph;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace MivaVex.SecurityManager.Business.Governance
{
    public class SecurityGroupsUtility
    {
        private readonly IGraphGroupManager _graphGroupManager;
        private readonly IUnifiedGroupsRepository _groupsRepository;


        public SecurityGroupsUtility(IGraphGroupManager graphGroupManager, IUnifiedGroupsRepository groupsRepository)
        {
            this._graphGroupManager = graphGroupManager;
            this._groupsRepository = groupsRepository;
        }

        /// <summary>
        /// Returns true if any pair failed. The counter is pre-incremented, so with
        /// startFromMembersChanged 0, two groups and three users, the pairs are numbered 1 through
        /// 6.
        /// </summary>
        public async Task<bool> AddMembersToSecurityGroup(IEnumerable<PrincipalInfo> users, IEnumerable<SecurityGroupUserInfo> groups, IProgressNotifier progressNotifier, bool addOwners, int startFromMembersChanged = 0)
        {

            bool hasErrors = false;
            int membersChanged = startFromMembersChanged;

            foreach (var group in groups)
            {
                foreach (var user in users)
                {
                    // The pairs run one after another, and |= keeps an earlier failure from being
                    // cleared by a later success.
                    hasErrors |= await addMembersToSecurityGroupInternal(user, group, addOwners, ++membersChanged, progressNotifier);
                }
            }

            return hasErrors;
        }



        /// <summary>
        /// Returns true only when an exception escapes the chosen path; already-in-group cases are
        /// handled inside the helpers.
        /// </summary>
        async Task<bool> addMembersToSecurityGroupInternal(PrincipalInfo user, SecurityGroupUserInfo group, bool addOwners, int membersChanged, IProgressNotifier progressNotifier)
        {
            var hadErrors = false;
            var memberType = addOwners ? UnifiedGroupMemberTypeEnum.ADD_MEMBERS_AND_OWNERS : UnifiedGroupMemberTypeEnum.ADD_ONLY_MEMBERS;
            var memberDetails = new UnifiedGroupMemberEntityDTO(user.PrincipalID,
                                    user.DisplayName, group.PrincipalID, group.DisplayName, memberType, membersChanged, true)
            {
                IsAddAction = true,
                PrincipalType = user.PrincipalType
            };

            try
            {
                if (addOwners)
                {
                    await addMembersAndOwners(user, group, memberDetails, progressNotifier);

                }
                else
                {
                    await addOnlyMembers(user, group, memberDetails, progressNotifier);
                }

            }
            catch (Exception ex)
            {
                // The success paths notify from inside the helpers. If the repository call that
                // follows a helper's notification throws, the notifier receives a second update
                // for the same pair, now marked ERROR.
                memberDetails.LoadingStepStatus = LoadingStepStatusEnum.ERROR;
                memberDetails.ErrorMessage = ex.Message;
                hadErrors = true;
                progressNotifier?.OnJobUpdated(memberDetails);
            }

            return hadErrors;
        }

        private async Task addOnlyMembers(PrincipalInfo user, SecurityGroupUserInfo group, UnifiedGroupMemberEntityDTO memberDetails, IProgressNotifier progressNotifier)
        {
            Guid? userId = getUserId(user);

            try
            {
                // A null group.Id makes .Value throw InvalidOperationException, which the caller's
                // catch reports as an error for this pair.
                await _graphGroupManager.AddMember(group.Id.Value.ToString(), userId);
            }
            catch (AlreadyInGroupException ex)
            {
                memberDetails.LoadingStepStatus = LoadingStepStatusEnum.INPROGRESS;
                memberDetails.ErrorMessage = ex.Message;
            }

            progressNotifier?.OnJobUpdated(memberDetails);
            await _groupsRepository.AddGroupMember(group.PrincipalID, user.PrincipalID);
        }

        private async Task addMembersAndOwners(PrincipalInfo user, SecurityGroupUserInfo group, UnifiedGroupMemberEntityDTO memberDetails, IProgressNotifier progressNotifier)
        {
            Guid? userId = getUserId(user);

            try
            {
                // Whether Graph adds the member or reports it already present, the repository
                // records the membership before the owner step runs.
                await _graphGroupManager.AddMember(group.Id.Value.ToString(), userId);
                await _groupsRepository.AddGroupMember(group.PrincipalID, user.PrincipalID);
            }
            catch (AlreadyInGroupException)
            {
                await _groupsRepository.AddGroupMember(group.PrincipalID, user.PrincipalID);
            }

            try
            {
                await _graphGroupManager.AddOwner(group.Id.Value.ToString(), userId);
            }
            catch (AlreadyInGroupException ex)
            {
                memberDetails.LoadingStepStatus = LoadingStepStatusEnum.INPROGRESS;
                memberDetails.ErrorMessage = ex.Message;
            }

            progressNotifier?.OnJobUpdated(memberDetails);
            await _groupsRepository.AddGroupOwner(group.PrincipalID, user.PrincipalID);
        }

        /// <summary>
        /// For single principals, the GUID parsed from the login name wins and user.Id is the
        /// fallback. For MULTIPLE principals, user.Id is always used. The result may still be null
        /// and is passed on unchanged.
        /// </summary>
        private Guid? getUserId(PrincipalInfo user)
        {
            Guid? userId;

            if (user.PrincipalType != PrincipalTypeEnum.MULTIPLE)
            {
                userId = UsernameUtilities.ExtractGuidFromLoginName(user.Name);
                if (!userId.HasValue)
                {
                    userId = user.Id;
                }
            }
            else
            {
                userId = user.Id;
            }

            return userId;
        }
    }
}
