/*
 * Lists sharing-link kinds for a filter: All is 0, and numbers 2 to 8 match those of the
 * like-named kinds in SharingLinkKindEnum, so a cast between the two keeps the kind.
 */
namespace MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System.ComponentModel;

    [TypeScript]
    public enum SharingLinkTypeFilterEnum
    {
        [Description("all")]
        All = 0,

        /// <summary>
        /// No member is 1, the number SharingLinkKindEnum gives to Direct.
        /// </summary>
        [Description("people in company can view")]
        OrganizationView = 2,

        [Description("people in company can edit")]
        OrganizationEdited = 3,

        [Description("anyone can view")]
        AnonymousView = 4,

        [Description("anyone can edit")]
        AnonymousEdit = 5,

        [Description("specific people can view or edit")]
        Flexible = 6,

        [Description("anyone with a link and password can view")]
        AnonymousViewPasswordProtected = 7,
        
        [Description("anyone with a link and password can edit")]
        AnonymousEditPasswordProtected = 8
    }
}
