/*
 * Flags over three bits, SiteCollections 1, UnifiedGroups 2 and OneDrive 4, where each sum equals
 * a bitwise OR: ExcludeOneDrive is 3, ExcludeUnifiedGroups 5, ExcludeSiteCollections 6 and All 7.
 */
using System;

namespace MivaVex.SecurityManager.Business.Filters.Enums
{
    [Flags]
    public enum SiteCollectionTypeEnum
    {
        None = 0,

        SiteCollections = 1,

        UnifiedGroups = 2,

        OneDrive = 4,

        ExcludeSiteCollections = UnifiedGroups + OneDrive,

        ExcludeUnifiedGroups = SiteCollections + OneDrive,

        ExcludeOneDrive = SiteCollections + UnifiedGroups,

        All = SiteCollections + UnifiedGroups + OneDrive
    }
}
