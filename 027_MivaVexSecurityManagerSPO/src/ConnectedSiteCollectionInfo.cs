/*
 * Holds one connected site collection's URL, tenant id, numeric database id and site type, all
 * fixed at construction. It also carries a site id, refresh time, crawl status and status text
 * that callers may set later.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.SPO
{
    public class ConnectedSiteCollectionInfo : IClientSiteInitData
    {
        public ConnectedSiteCollectionInfo(string url, Guid tenantId, int connectedScDbId,
            SiteTypeEnum siteType, Guid? siteGuid = null)
        {
            Url = url;
            TenantId = tenantId;
            SiteType = siteType;
            ConnectedScDbId = connectedScDbId;
            SiteId = siteGuid;
        }

        public int ConnectedScDbId
        {
            get;
        }

        public string Url
        {
            get;
        }

        public Guid TenantId
        {
            get;
        }
        public SiteTypeEnum SiteType { get; }
        /// <summary>
        /// Stays null when the optional constructor argument is omitted, and can be filled in
        /// afterwards.
        /// </summary>
        public Guid? SiteId { get; set; }
        public DateTime? LastRefresh { get; set; }
        public int? LastCrawlStatus { get; set; }
        public string StatusReason { get; set; }

        public bool IsUnifiedGroupSite => SiteType.IsUnifiedGroup();
        public bool IsOneDriveSiteCollection => SiteType == SiteTypeEnum.OneDrive;
    }
}
