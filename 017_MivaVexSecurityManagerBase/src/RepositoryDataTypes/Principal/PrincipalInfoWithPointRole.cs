/*
 * Adds a point role ID to principal data, either on a full PrincipalInfo or on a bare ID pair.
 */
namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal
{
    public class PrincipalInfoWithPointRole : PrincipalInfo
    {
        public int PointRoleId { get; set; }
    }

    public class PrincipalInfoWithPointRoleBasic
    {
        public int PointRoleId { get; set; }
        public int PrincipalID { get; set; }
    }
}
