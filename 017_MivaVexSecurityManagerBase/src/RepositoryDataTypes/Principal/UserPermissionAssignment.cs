/*
 * Flat row with scope and site collection IDs, role title, the principal's ID, type and name, and
 * a nullable enabled flag, sharing-link kind and special-group parent.
 */
namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal
{
    /// <summary>
    /// ROW reader for Permission assignment.
    /// </summary>
    public class UserPermissionAssignment
    {
        public int ScopeID { get; set; }
        public int SiteCollectionID { get; set; }
        public int SPID { get; set; }
        public string RoleTitle { get; set; }
        public string DisplayName { get; set; }
        public int PrincipalID { get; set; }
        /// <summary>
        /// PrincipalTypeID is a raw int here, not the PrincipalTypeEnum used in SiteAdminsDTO.
        /// </summary>
        public int PrincipalTypeID { get; set; }
        public bool? AccountEnabled { get; set; }
        public int? GroupSharingLinkKindID { get; set; }
        public int? SpecialGroupParentPrincipalID { get; set; }
    }
}
