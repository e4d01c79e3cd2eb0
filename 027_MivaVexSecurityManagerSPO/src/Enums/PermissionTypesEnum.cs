namespace MivaVex.SecurityManager.SPO.Enums
{
    /// <summary>
    /// Values start at 1 and run in declaration order; reordering or inserting changes every later
    /// number. The masks are no single permission: EmptyMask and FullMask have the values of
    /// PermissionKind, to which BasePermissionsUtilites converts by name; ViewAllContent and
    /// ListFullMask, which SharePoint does not name, follow in declaration order.
    /// </summary>
    public enum PermissionTypesEnum
    {
        EmptyMask = 0,
        ViewListItems = 1,
        AddListItems,
        EditListItems,
        DeleteListItems,
        ApproveItems,
        OpenItems,
        ViewVersions,
        DeleteVersions,
        CancelCheckout,
        ManagePersonalViews,
        ManageLists,
        ViewFormPages,
        Open,
        ViewPages,
        AddAndCustomizePages,
        ApplyThemeAndBorder,
        ApplyStyleSheets,
        ViewUsageData,
        CreateSSCSite,
        ManageSubwebs,
        CreateGroups,
        ManagePermissions,
        BrowseDirectories,
        BrowseUserInfo,
        AddDelPrivateWebParts,
        UpdatePersonalWebParts,
        ManageWeb,
        UseClientIntegration,
        UseRemoteAPIs,
        ManageAlerts,
        CreateAlerts,
        EditMyUserInfo,
        EnumeratePermissions,
        AnonymousSearchAccessList,
        AnonymousSearchAccessWebLists,
        ReviewListItems,
        ViewItemsRequiresOpen,
        ViewAllContent,
        ListFullMask,
        FullMask = 65
    }
}
