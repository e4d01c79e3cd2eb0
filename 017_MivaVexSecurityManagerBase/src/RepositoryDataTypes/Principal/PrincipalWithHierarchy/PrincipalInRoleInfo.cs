namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy
{
    /// <summary>
    /// A principal together with the name of a role it holds.
    /// </summary>
    public class PrincipalInRoleInfo : PrincipalInfo
    {
        public int RoleId { get; set; }
        public string RoleName { get; set; }
    }
}
