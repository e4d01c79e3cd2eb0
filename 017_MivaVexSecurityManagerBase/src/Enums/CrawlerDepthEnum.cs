using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    /// <summary>
    /// Values rise with depth, from the tenant down to list items.
    /// </summary>
    public enum CrawlerDepthEnum
    {
        Tenant = 0,
        SiteCollections = 1,
        Subsites = 2,
        Lists = 3,
        ListItems = 4,
        OnlyCurrentItem = 5,
        Principal = 6,

        // Names other parts use for the members above: each stands for the same value.
        CrawlAll = ListItems,
        Unlimited = ListItems,
        ListItemLevel = ListItems,
        UpToListItem = ListItems,
        Logins = Principal
    }
}
