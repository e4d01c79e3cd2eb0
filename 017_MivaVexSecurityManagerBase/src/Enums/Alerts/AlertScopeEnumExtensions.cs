/*
 * Two readers of AlertScopeEnum values: a flag test for global scope, and an exact-value map to
 * EntityTypeEnum.
 */
namespace MivaVex.SecurityManager.Base.Enums.Alerts
{
    public static class AlertScopeEnumExtensions
    {
        public static bool IsGlobalScope(this AlertScopeEnum scope)
        {
            // Tests bits, so any value containing GlobalSite or GlobalUser counts as global,
            // whether or not other flags are combined with it.
            return scope.HasFlag(AlertScopeEnum.GlobalSite) || scope.HasFlag(AlertScopeEnum.GlobalUser);
        }

        public static EntityTypeEnum GetEntityType(this AlertScopeEnum scope)
        {
            // Matches whole values only, so a combined value such as GlobalSite | Site falls to
            // default and returns None, even though IsGlobalScope is true for it.
            switch (scope)
            {
                case AlertScopeEnum.GlobalSite:
                case AlertScopeEnum.GlobalUser:
                    return EntityTypeEnum.Tenant;
                case AlertScopeEnum.Site:
                    return EntityTypeEnum.SiteCollection;
                case AlertScopeEnum.SPObject:
                    return EntityTypeEnum.SharePointObject;
                case AlertScopeEnum.User:
                    return EntityTypeEnum.User;
                default:
                    return EntityTypeEnum.None;
            }
        }
    }
}
