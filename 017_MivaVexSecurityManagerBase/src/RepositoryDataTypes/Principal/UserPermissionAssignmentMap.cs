namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal
{
    /// <summary>
    /// ROW reader for Permission assignment.
    /// </summary>
    public class UserPermissionAssignmentMap: UserPermissionAssignment
    {
        /// <summary>
        /// OriginalPrincipalID keeps the principal before mapping, while PrincipalID may hold the
        /// mapped one.
        /// </summary>
        public int OriginalPrincipalID { get; set; }
    }
}
