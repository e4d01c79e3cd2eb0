namespace MivaVex.SecurityManager.Base.Enums
{
    using System.ComponentModel;

    // TS type declaration not needed. Currently used only for Teams channels
    public enum SharingLinkKindEnum
    {
        /// <summary>
        /// Uninitialized and Direct have no Description, so they have no display label.
        /// </summary>
        Uninitialized = 0,

        Direct = 1,

        [Description("People in company with access to the shared link can view")]
        OrganizationView = 2,

        [Description("People in company with access to the shared link can edit")]
        OrganizationEdit = 3,

        [Description("Anyone with access to the shared link can view")]
        AnonymousView = 4,

        [Description("Anyone with access to the shared link can edit")]
        AnonymousEdit = 5,

        [Description("Specific people with access to the shared link can view or edit")]
        Flexible = 6,

        [Description("Anyone with the link and password can view")]
        AnonymousViewPasswordProtected = 7,

        [Description("Anyone with the link and password can edit")]
        AnonymousEditPasswordProtected = 8
    }
}
