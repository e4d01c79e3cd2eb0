namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    /// <summary>
    /// A permissions review with its progress split by kind of site.
    /// </summary>
    public class ExtendedPermissionsReviewEntry : PermissionsReviewEntry
    {
        public int CompletedClassicSites { get; set; }
        public int TotalClassicSites { get; set; }
        public int CompletedGroups { get; set; }
        public int TotalGroups { get; set; }
        public int CompletedTeams { get; set; }
        public int TotalTeams { get; set; }
        public int CompletedOneDrives { get; set; }
        public int TotalOneDrives { get; set; }
    }
}
