namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    /// <summary>
    /// The result of completing a site's review; the display name is set only when another user
    /// had completed it first.
    /// </summary>
    public class CompletedSitePermissionsReviewInfo
    {
        public string AlreadyCompletedByUserDisplayName { get; set; }
    }
}
