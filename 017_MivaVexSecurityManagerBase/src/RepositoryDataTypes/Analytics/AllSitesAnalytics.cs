using MivaVex.SecurityManager.Base.Enums;
using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Analytics
{
    /// <summary>
    /// One row of the all-sites analytics view, with current usage figures and their percentage
    /// trends for a single site.
    /// </summary>
    public class AllSitesAnalytics
    {
        /// <summary>
        /// SiteInfo.Id
        /// </summary>
        public int DatabaseId { get; set; }

        /// <summary>
        /// Tenant that owns the site, so rows from several tenants can be told apart.
        /// </summary>
        public int TenantId { get; set; }

        public string Name { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// Amount of daily visits
        /// </summary>
        public int TotalHits { get; set; }

        /// <summary>
        /// Value in percentage
        /// </summary>
        public int TotalHitsTrending { get; set; }

        /// <summary>
        /// Amount of daily visitors
        /// </summary>
        public int Visitors { get; set; }

        /// <summary>
        /// Value in percentage
        /// </summary>
        public int VisitorsTrending { get; set; }

        /// <summary>
        /// Size in MB
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// Value in percentage
        /// </summary>
        public long SizeTrending { get; set; }

        /// <summary>
        /// Null when no content modification time is known for the site.
        /// </summary>
        public DateTime? LastContentModified { get; set; }

        public SiteTypeEnum SiteType { get; set; }
    }
}
