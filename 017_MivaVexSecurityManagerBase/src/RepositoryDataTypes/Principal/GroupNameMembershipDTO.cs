/*
 * One membership row: a group name and a member principal ID.
 */
namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal
{
    public class GroupNameMembershipDTO
    {
        public string GroupName { get; set; }
        public int MemberId { get; set; }
    }
}
