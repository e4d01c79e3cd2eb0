using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;

namespace MivaVex.SecurityManager.Business.Filters.AdvancedFilterTypes.SiteFilters
{
    /// <summary>
    /// Advanced filter used when filtering group connected sites
    /// </summary>
    public class UnifiedGroupSiteFilter : BaseSiteFilter
    {
        /// <summary>
        /// Matches any site type reported as group connected by IsGroup, not just a single enum
        /// value.
        /// </summary>
        public override AdvancedFilteringTypeEnum Type => AdvancedFilteringTypeEnum.IsGroup;
        /// <summary>
        /// Return true since this filter requires negation in case the filter is applied
        /// </summary>
        public override bool IsUnionFilter => true;

        public UnifiedGroupSiteFilter(Dictionary<int, SiteInfoBase> siteInfos) : base(siteInfos)
        {
        }
        public override bool FilterSelection<T>(T value)
        {
            //get the sitecollection info for the provided id
            var siteInfo = this.getBasicSiteInfoForID(value);
            //invalid site info is taken by default when negation is applied, therefore its not needed to negate explicitly in this scenario
            if (siteInfo == null)
            {
                // Unresolved sites count as not group connected and are excluded.
                return false;
            }

            return siteInfo.SiteType.IsGroup();
        }
    }
}
