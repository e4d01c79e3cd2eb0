namespace MivaVex.SecurityManager.SPO.Model
{
    /// <summary>
    /// Link kinds as SharePoint's REST answers number them in a template's linkDetails. An
    /// anonymous link is reported with one kind, AnonymousAccess, whether it lets people view or
    /// edit; IsEditLink tells which.
    /// </summary>
    public enum SharePointSharingLinkKind
    {
        Uninitialized = 0,
        Direct = 1,
        OrganizationView = 2,
        OrganizationEdit = 3,
        AnonymousAccess = 4,
        AnonymousEdit = 5,
        Flexible = 6
    }
}
