namespace MivaVex.SecurityManager.Base.Enums.Alerts
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System;

    /// <summary>
    /// Scopes are bit flags, so one value can cover several scopes.
    /// </summary>
    [TypeScript]
    [Flags]
    public enum AlertScopeEnum
    {
        GlobalSite = 1,
        GlobalUser = 2,
        Site = 4,
        SPObject = 8,
        User = 16,

        // Names other parts use for the members above: each stands for the same value.
        ORG = GlobalSite,
        Tenant = GlobalSite,
        SITE = Site,
        TEAM = Site,
        SpObject = SPObject,
        SharePointObject = SPObject,
        UserGroup = User
    }
}
