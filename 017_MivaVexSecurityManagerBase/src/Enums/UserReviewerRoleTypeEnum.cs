namespace MivaVex.SecurityManager.Base.Enums
{
    using System.ComponentModel;
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

    /// <summary>
    /// Numbering starts at 1, and 0 is not a named reviewer role.
    /// </summary>
    [TypeScript]
    public enum UserReviewerRoleTypeEnum
    {
        [Description("Owner")]
        Owner = 1,

        [Description("Site Admin")]
        SiteAdmin = 2,

        [Description("Full Control")]
        FullControl = 3,
        PermissionsReviewer = 4,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Owner")] GroupOwner = Owner,
        [Description("Site Admin")] SiteCollectionAdministrator = SiteAdmin
    }
}
