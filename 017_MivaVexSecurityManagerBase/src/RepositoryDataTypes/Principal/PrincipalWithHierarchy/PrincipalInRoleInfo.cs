namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy
{
    /// <summary>
    /// A principal together with the name of a role it holds.
    /// </summary>
    public class PrincipalInRoleInfo : PrincipalInfo
    {
        public string RoleName { get; set; }
    }
}
