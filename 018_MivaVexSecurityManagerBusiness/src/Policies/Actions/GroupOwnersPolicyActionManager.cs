/*
 * Carries out the remedy for a group-owners policy violation on a site's connected group. It looks
 * up the group id for the violating site, then runs up to three batches through the progress
 * notifier service, in a fixed order: promote members to owners, add new owners, then demote
 * owners to members. A batch runs only when its list is non-empty. The base class chooses the
 * security and authentication contexts passed in. This class supplies the group-manager work and
 * the ownership check that lets a group owner act without elevation.
 */
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.DTO.Policies.Actions;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Filters.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Governance.Factories;
using MivaVex.SecurityManager.Business.Policies.Interfaces;
using MivaVex.SecurityManager.SPO;
using MivaVex.SecurityManager.SPO.Authentication;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Policies.Actions
{
   /// <summary>
   /// Handles a GroupOwnersChangedPolicyActionDTO, which can ask for promotions, additions and
   /// demotions together in one action.
   /// </summary>
   internal class GroupOwnersPolicyActionManager : PolicyActionManagerBase<GroupOwnersChangedPolicyActionDTO>
   {
      private readonly IUnifiedGroupManagerFactory _unifiedGroupManagerFactory;
      private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;

      public GroupOwnersPolicyActionManager(PolicyActionParameters actionParams, IPointSecurityContextFactory pointSecurityContextFactory, IPolicyEnforcementRepository policyEnforcementRepository, IPolicyActionProgressNotifierService policyActionProgressNotifierService, IUnifiedGroupsRepository unifiedGroupsRepository, IUnifiedGroupManagerFactory unifiedGroupManagerFactory) : base(actionParams, pointSecurityContextFactory, policyEnforcementRepository, policyActionProgressNotifierService)
      {
         _unifiedGroupManagerFactory = unifiedGroupManagerFactory;
         _unifiedGroupsRepository = unifiedGroupsRepository;
      }
      
      protected override async Task executeInternalAction(GroupOwnersChangedPolicyActionDTO actionInfo, PolicyViolationInfo policyViolationInfo, IPointSecurityContext actionContext, IPointAuthenticationContext authContext)
      {
         var groupManager = _unifiedGroupManagerFactory.Create(authContext, actionContext);
         // When no group is connected to the site, the nullable result falls back to 0, and that 0
         // becomes the group id in every DTO built below.
         var groupId = _unifiedGroupsRepository.GetUnifiedGroupIdByConnectedSiteId(policyViolationInfo.ResourceId).GetValueOrDefault();
         // The `?.Any() == true` test treats a null list the same as an empty one, so that batch
         // is skipped.
         if (actionInfo.MembersToPromoteToOwners?.Any() == true)
         {
            var memberToOwnersDTO = mapPrincipalIdsToDTO(actionInfo.MembersToPromoteToOwners, actionInfo, groupId, UnifiedGroupMemberTypeEnum.Owner);
            // The group manager method is passed as the operation that the notifier service runs
            // on the DTO, together with an initial progress state tagged with this job type.
            await _policyActionProgressNotifierService.ExecuteAction(memberToOwnersDTO, createProgressNotifierInitialState(ProgressJobTypeEnum.PromoteMemberToOwner, actionInfo), groupManager.PromoteGroupMembersToOwners);
         }

         if (actionInfo.NewOwners?.Any() == true)
         {
            // New owners arrive as people-picker principals rather than database ids, so they go
            // through AddMembers with AddOwners set instead of through a role change.
            var addMembersDTO = mapNewOwnersToDTO(actionInfo.NewOwners, actionInfo, groupId);
            await _policyActionProgressNotifierService.ExecuteAction(addMembersDTO, createProgressNotifierInitialState(ProgressJobTypeEnum.AddMembersToOwnersGroup, actionInfo), groupManager.AddMembers);
         }

         if (actionInfo.OwnersToChangeToMembers?.Any() == true)
         {
            // The identity comes from the original user context even when the action runs under an
            // elevated context.
            var currentUser = _originalUserContext.GetUser(actionInfo.TenantId);
            //If current user is in this list of id-users then process him last
            var ownersToChangeToMembersOrdered = actionInfo.OwnersToChangeToMembers.OrderBy(oid => oid == currentUser.Id ? 100 : 1).ToList();

            // OrderBy is a stable sort, so all other owners keep their order; for example, ids [7,
            // 3, 9] with current user 3 become [7, 9, 3].
            var ownerToMemberDTO = mapPrincipalIdsToDTO(ownersToChangeToMembersOrdered, actionInfo, groupId, UnifiedGroupMemberTypeEnum.Member);
            await _policyActionProgressNotifierService.ExecuteAction(ownerToMemberDTO, createProgressNotifierInitialState(ProgressJobTypeEnum.ChangeOwnerMemberAsMember, actionInfo), groupManager.ChangeToMember);
         }
      }

      /// <summary>
      /// Returns true only when the requesting user is among the owners of the group connected to
      /// the violating site. The base class calls this only for users without global write access,
      /// and false leads it to elevate.
      /// </summary>
      protected override async Task<bool> userHasPermissionsForResource(GroupOwnersChangedPolicyActionDTO actionInfo, PolicyViolationInfo policyViolationInfo, IPointSecurityContext pointUserSecurityContext)
      {
         var groupId = _unifiedGroupsRepository.GetUnifiedGroupIdByConnectedSiteId(policyViolationInfo.ResourceId).GetValueOrDefault();
         // The filter asks for write permission on exactly one group id, so the owner lookup is
         // limited to the violation's group.
         var groupPermissions = new PointUserGroupPermissions
         {
            PointRolePermissions = PointRBSBasePermissionsEnum.Write,
            DatabaseIdsWithPermissions = new HashSet<int> { groupId }
         };

         var currentUser = _originalUserContext.GetUser(actionInfo.TenantId);

         var groupOwners = await _unifiedGroupsRepository.GetGroupOwner(groupPermissions, CancellationToken.None);
         // Owners are matched by the principal database id of the requesting user.
         return groupOwners.Any(go => go.PrincipalId == currentUser.Id);
      }

      /// <summary>
      /// Builds one UnifiedGroupUserRole per id, all with the same group and role, in list order,
      /// so the demotion ordering above is kept; an empty list gives empty Principals.
      /// </summary>
      private UnifiedGroupMemberDTO mapPrincipalIdsToDTO(List<int> principalIds, GroupOwnersChangedPolicyActionDTO actionInfo, int groupId, UnifiedGroupMemberTypeEnum userRole)
      {
         return new UnifiedGroupMemberDTO
         {
            Principals = principalIds.Select(pid => new UnifiedGroupUserRole
            {
               GroupDatabaseId = groupId,
               PrincipalDatabaseId = pid,
               RoleType = userRole
            }).ToList(),
            TenantId = actionInfo.TenantId,
            Url = actionInfo.Url
         };
      }

      /// <summary>
      /// Builds a single-group add request; AddOwners makes every listed user an owner rather than
      /// a plain member.
      /// </summary>
      private AddMembersDTO mapNewOwnersToDTO(List<Base.DTO.Principal.PeoplePickerPrincipalDTO> newOwners, GroupOwnersChangedPolicyActionDTO actionInfo, int groupId)
      {
         return new AddMembersDTO
         {
            Users = newOwners,
            Groups = new List<int> { groupId },
            AddOwners = true,
            TenantId = actionInfo.TenantId,
            Url = actionInfo.Url
         };
      }
   }
}
