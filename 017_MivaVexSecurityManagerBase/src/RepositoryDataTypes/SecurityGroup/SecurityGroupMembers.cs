/*
 * One row pairing a group's ID and name with a member user's ID and name.
 */
namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.SecurityGroup
{
    public class SecurityGroupMembers
    {
        public int GroupID { get; set; }
        public string GroupName { get; set; }
        public int UserID { get; set; }
        public string UserName { get; set; }
    }
}
