/*
 * Aggregates dashboard inventory: one DashboardInventoryResourceInfo per site-type bucket, created
 * in the constructor, plus tenant-wide storage and sharing counts. Callers fetch a bucket through
 * GetResourceInfoForSiteType. Used storage is the sum over the buckets, so per-type storage
 * belongs on the buckets.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Business.Models.CustomModels.Dashboard
{
    [TypeScript]
    public class DashboardInventoryViewModel
    {
        public DashboardInventoryViewModel()
        {
            ResourceInfos = new Dictionary<int, DashboardInventoryResourceInfo>()
            {
                { (int) SiteTypeEnum.CommunicationSite, new DashboardInventoryResourceInfo() },
                { (int) SiteTypeEnum.TeamSite, new DashboardInventoryResourceInfo() },
                { (int) SiteTypeEnum.Group, new DashboardInventoryResourceInfo() },
                { (int) SiteTypeEnum.TeamsSite, new DashboardInventoryResourceInfo() },
            };
        }

        /// <summary>
        /// Keyed by the int value of SiteTypeEnum. The private setter stops callers from replacing
        /// the dictionary, but they can still change its entries.
        /// </summary>
        public Dictionary<int, DashboardInventoryResourceInfo> ResourceInfos { get; private set; }

        public DashboardInventoryResourceInfo GetResourceInfoForSiteType(SiteTypeEnum siteType)
        {
            if (ResourceInfos.ContainsKey((int)siteType))
                return ResourceInfos[(int)siteType];

            // A site type with no key of its own falls back to the Group bucket when IsGroup
            // returns true. Any other type returns null, so callers must check the result.
            if (siteType.IsGroup())
                return ResourceInfos[(int) SiteTypeEnum.Group];

            return null;
        }


        public double TotalStorageInMB { get; set; }

        /// <summary>
        /// With TotalStorageInMB at 1000 and 250 MB used across the buckets, this gives 750. When
        /// no total is set (0), it reports 0.
        /// </summary>
        public double TotalFreeStorageInMB => TotalStorageInMB > 0 ? TotalStorageInMB - TotalUsedStorageInMB : 0;

        public double TotalUsedStorageInMB
        {
            get
            {
                return ResourceInfos.Values.Select(v => v.StorageUsedInMB).Sum();
            }
        }

        public int SitesWithExternalSharingEnabledCount { get; set; }

        public int SitesWithAnonymousSharingEnabledCount { get; set; }

        public int InactiveResourcesCount { get; set; }

        public int OrphanedResourcesCount { get; set; }

        public int AnonymousLinkCount { get; set; }
    }
}
