namespace MivaVex.SecurityManager.SPO.Enums
{
    /// <summary>
    /// Values start at 1 and run in declaration order; reordering or inserting changes every later
    /// number.
    /// </summary>
    public enum PermissionTypesEnum
    {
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
        ViewItemsRequiresOpen
    }
}
