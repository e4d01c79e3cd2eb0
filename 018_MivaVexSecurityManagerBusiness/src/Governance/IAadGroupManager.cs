using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Interfaces;

namespace MivaVex.SecurityManager.Business.Governance
{
    /// <summary>
    /// Changes membership of Azure AD security groups; each operation reports its progress through
    /// the notifier.
    /// </summary>
    public interface IAadGroupManager
    {
        /// <summary>
        /// Removes the given members from the security group.
        /// </summary>
        Task RemoveGroupMembers(AadGroupMemberDTO removeFromGroupData, IProgressNotifier progressNotifier);

        /// <summary>
        /// Adds the given members to the security group.
        /// </summary>
        Task AddMembersToSecurityGroup(AddMembersDTO addMembersData, IProgressNotifier progressNotifier);

        //Demote one or more Security Group owners to Security Group Members (using the “Make members” action from the context menu)
        Task ChangeToSecurityGroupMembers(AadGroupMemberDTO changeMembersData, IProgressNotifier progressNotifier);

        //Promote one or more Security Group members to Security Group Owners(using the “Make owners” action from the context menu)
        Task PromoteToSecurityGroupOwners(AadGroupMemberDTO promoteOwnersData, IProgressNotifier progressNotifier);
    }
}
