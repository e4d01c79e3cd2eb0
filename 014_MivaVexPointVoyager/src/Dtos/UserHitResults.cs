namespace MivaVex.Point.Voyager.Dtos
{
    /// <summary>
    /// A row is keyed by both user name and site ID, so one user can appear once per site.
    /// </summary>
    public class UserHitResults
    {
        /// <summary>
        /// The user name.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// The site ID where the hit came from.
        /// </summary>
        public string SiteId { get; set; }

        /// <summary>
        /// The number of hits the user has made.
        /// </summary>
        public int HitCount { get; set; }
    }
}
