/*
 * Declares asynchronous membership operations on unified groups: adding principals, removing them,
 * promoting members to owners, demoting owners to members and changing owners. Each operation
 * takes a DTO, or lists of principals and groups, along with an IProgressNotifier for progress.
 * Each returns a Task for the caller to await.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;

namespace MivaVex.SecurityManager.Business.Governance
{
    public interface IUnifiedGroupManager
    {
        Task AddToGroup(AddToGroupDTO addToGroupData, IProgressNotifier progressNotifier);

        Task AddMembers(AddMembersDTO addMembersData, IProgressNotifier progressNotifier);

        /// <summary>
        /// An overload that takes principal and group lists directly instead of a DTO, with
        /// addOwners passed as a separate flag.
        /// </summary>
        Task AddMembers(IEnumerable<PrincipalInfo> users, IEnumerable<UnifiedGroupData> groups, IProgressNotifier progressNotifier, bool addOwners);

        Task RemoveGroupMembers(UnifiedGroupMemberDTO removeFromGroupData, IProgressNotifier progressNotifier);

        Task PromoteGroupMembersToOwners(UnifiedGroupMemberDTO selectedPrincipals, IProgressNotifier progressNotifier);

        Task ChangeToMember(UnifiedGroupMemberDTO selectedPrincipals, IProgressNotifier progressNotifier);

        Task ChangeOwners(ChangeOwnersDTO ownersData, IProgressNotifier progressNotifier);
    }
}
