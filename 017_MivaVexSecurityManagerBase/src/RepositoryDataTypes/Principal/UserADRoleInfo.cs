/*
 * Pairs a principal ID with one role name.
 */
namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal
{
    public class UserADRoleInfo
    {
        public int PrincipalID { get; set; }
        public string RoleName { get; set; }
    }
}
