namespace MivaVex.SecurityManager.Base.RepositoryDataTypes
{
    /// <summary>
    /// One group on the way from a principal to the root group of a GroupPermissionAssignments row.
    /// </summary>
    public class GroupPermissionAssignmentsDetails
    {
        public int PrincipalID { get; set; }
        public int PrincipalTypeID { get; set; }
        public string Name { get; set; }
    }
}
