namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy
{
    /// <summary>
    /// A SharePoint group of a site with the access it is given, if any.
    /// </summary>
    public class SharePointGroupPermissionMetaData
    {
        public int PrincipalID { get; set; }
        public int SiteId { get; set; }
        public string Name { get; set; }
        public string Access { get; set; }
        public bool HasPermission { get; set; }
        public bool HasPermissionOnRootWeb { get; set; }
    }
}
