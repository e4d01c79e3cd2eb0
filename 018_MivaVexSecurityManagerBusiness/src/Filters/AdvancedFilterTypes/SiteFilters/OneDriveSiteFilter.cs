using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;

namespace MivaVex.SecurityManager.Business.Filters.AdvancedFilterTypes.SiteFilters
{
    /// <summary>
    /// Advanced filter implementation used for filtering OneDrive sites specifically
    /// </summary>
    internal class OneDriveSiteFilter : BaseSiteFilter
    {
        /// <summary>
        /// Tells the advanced filter type enum 
        /// </summary>
        public override AdvancedFilteringTypeEnum Type => AdvancedFilteringTypeEnum.IsOneDrive;
        /// <summary>
        /// A union filter, like the other site filters.
        /// </summary>
        public override bool IsUnionFilter => true;

        public OneDriveSiteFilter(Dictionary<int, SiteInfoBase> siteInfos) : base(siteInfos)
        {
        }
        public override bool FilterSelection<T>(T value)
        {
            //get the sitecollection info for the provided id
            var siteInfo = this.getBasicSiteInfoForID(value);
            //if this is false, this means that the site is not one drive
            //so basically we should remove this site from the final list (if called from a union entrance point)
            if (siteInfo == null)
            {
                // Unresolved sites are treated as not OneDrive and are excluded.
                return false;
            }

            return siteInfo.SiteType == SiteTypeEnum.OneDrive;
        }
    }
}
