using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Site
{
    /// <summary>
    /// Site entry linked to a task action and its permissions review.
    /// </summary>
    public class PermissionsReviewActionSiteInfo
    {
        /// <summary>
        ///     The action this site is part of. This refers to the Id of the Task.
        /// </summary>
        public int ActionId { get; set; }

        /// <summary>
        ///     SiteId, the Database ID.
        /// </summary>
        public int SiteId { get; set; }

        public string SiteName { get; set; }

        public string SiteUrl { get; set; }

        public int TenantId { get; set; }

        public int PermissionsReviewId { get; set; }

        /// <summary>
        /// Virtual so derived types may override how the site type is given.
        /// </summary>
        public virtual SiteTypeEnum SiteType { get; set; }
    }
}
