using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;

namespace MivaVex.SecurityManager.Business.Filters.AdvancedFilterTypes.SiteFilters
{
    /// <summary>
    /// Advanced filter used for filtering classic sites
    /// </summary>
    public class ClassicSiteFilterType : BaseSiteFilter
    {
        /// <summary>
        /// Type of the advanced filter
        /// </summary>
        public override AdvancedFilteringTypeEnum Type => AdvancedFilteringTypeEnum.IsClassic;
        /// <summary>
        /// Whether the filter requires negation or not
        /// </summary>
        public override bool IsUnionFilter => true;

        public ClassicSiteFilterType(Dictionary<int, SiteInfoBase> siteInfos) : base(siteInfos)
        {
        }
        /// <summary>
        /// Override that is used specifically for the base classic fitler
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public override bool FilterSelection<T>(T value)
        {
            //get the sitecollection info for the provided id
            var siteInfo = this.getBasicSiteInfoForID(value);
            // An id that cannot be resolved is treated as not classic, so it is excluded instead
            // of causing an error.
            if (siteInfo == null)
            {
                return false;
            }
            // Only the exact Classic type matches; other site types are excluded.
            return siteInfo.SiteType == SiteTypeEnum.Classic;
        }
    }
}
