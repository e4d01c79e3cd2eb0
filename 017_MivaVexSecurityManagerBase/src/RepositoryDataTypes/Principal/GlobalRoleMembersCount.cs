/*
 * Pairs a point role ID with the number of members holding that role.
 */
namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal
{
    public class GlobalRoleMembersCount
    {
        public int PointRoleId { get; set; }
        public int MembersCount { get; set; }
    }
}
