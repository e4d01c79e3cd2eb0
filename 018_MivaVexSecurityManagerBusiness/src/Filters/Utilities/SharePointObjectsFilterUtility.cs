/*
 * Maps a SharePoint object slider value to the id of the built-in filter for that object level,
 * falling back to the general SharePoint objects filter.
 */
using System;
using MivaVex.SecurityManager.Business.Filters.Enums;

namespace MivaVex.SecurityManager.Business.Filters.Utilities
{
    public static class SharePointObjectsFilterUtility
    {
        public static Guid SpObjectsSliderToFilterMapper(SharePointObjectSelectionEnum sliderValue)
        {
            switch (sliderValue)
            {
                case SharePointObjectSelectionEnum.SiteCollection:
                    return BuiltinFilters.SiteCollectionsFilter;
                case SharePointObjectSelectionEnum.Subsite:
                    return BuiltinFilters.SubsiteFilter;
                case SharePointObjectSelectionEnum.List:
                    return BuiltinFilters.ListFilter;
                case SharePointObjectSelectionEnum.ListItem:
                    return BuiltinFilters.ListItemFilter;
                // Any other value, including an integer cast to the enum that names no member,
                // maps to the general SharePointObjectsFilter id, so the method never throws.
                default:
                    return BuiltinFilters.SharePointObjectsFilter;
            }
        }
    }
}
