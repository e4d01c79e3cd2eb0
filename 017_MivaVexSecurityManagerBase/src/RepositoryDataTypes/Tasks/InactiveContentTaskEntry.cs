namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    public class InactiveContentTaskEntry
    {
        public int TaskId { get; set; }
        public int SiteId { get; set; }
        public int TenantId { get; set; }
        /// <summary>
        /// Identifies which site review owns this task, since one category such as permission
        /// review can have several reviews.
        /// </summary>
        public int SiteReviewId { get; set; } // used to identify the owner of this task 'SiteReview',
                                              // since there might be more than one per category eg permission review has more than one per category
    }
}
