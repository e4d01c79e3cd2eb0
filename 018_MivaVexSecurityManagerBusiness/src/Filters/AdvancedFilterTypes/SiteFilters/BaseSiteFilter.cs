using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Business.Filters.AdvancedFilterTypes.SiteFilters
{
    /// <summary>
    /// Base class for advanced filters that work on site information
    /// </summary>
    public abstract class BaseSiteFilter : IAdvancedFilterType
    {
        /// <summary>
        /// Site info keyed by site id, shared by every site filter built on this base.
        /// </summary>
        protected readonly Dictionary<int, SiteInfoBase> _siteInfosMap;

        public abstract AdvancedFilteringTypeEnum Type { get; }
        public abstract bool IsUnionFilter { get; }
        public abstract bool FilterSelection<T>(T value);

        protected BaseSiteFilter(Dictionary<int, SiteInfoBase> siteInfosMap)
        {
            _siteInfosMap = siteInfosMap;
        }

        /// <summary>
        /// Returns the site info for the provided id, or null when it cannot be resolved
        /// </summary>
        protected SiteInfoBase getBasicSiteInfoForID<T>(T siteId)
        {
            try
            {
                // Any conversion failure or unknown id is logged and yields null, so one bad id
                // never stops the whole filtering pass.
                int id = Convert.ToInt32(siteId);
                return _siteInfosMap[id];
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "Error while applying advanced filtering", true);
                return null;
            }
        }
    }
}
