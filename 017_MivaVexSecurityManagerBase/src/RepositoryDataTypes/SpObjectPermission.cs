namespace MivaVex.SecurityManager.Base.RepositoryDataTypes
{
    /// <summary>
    /// One role assignment in a permission scope: the principal, the role (ID, Title) and, when
    /// given through a group, the group's display name. GivenDirectly is 1 for a direct
    /// assignment.
    /// </summary>
    public class SpObjectPermission : Interfaces.IPrincipalFilterValues
    {
        public int ScopeID { get; set; }
        public int ID { get; set; }
        public string Title { get; set; }
        public int GivenDirectly { get; set; }
        public string ParentDisplayName { get; set; }

        public int PrincipalID { get; set; }
        public int PrincipalTypeID { get; set; }
        public string PrincipalName { get; set; }
        public string PrincipalUsername { get; set; }
        public string PrincipalEmail { get; set; }
        public bool? AccountEnabled { get; set; }
        public bool ExternalUser { get; set; }
        public bool IsDeleted { get; set; }
        public bool? IsLicensed { get; set; }
        public int? GroupSharingLinkKindID { get; set; }
        public System.Collections.Generic.List<Audit.AuditItem> AuditItems { get; set; } = new System.Collections.Generic.List<Audit.AuditItem>();
    }
}
