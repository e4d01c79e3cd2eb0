/*
 * Numbers sharing-link kinds from 0 to 19 without gaps, labels the view and edit kinds from 2 to
 * 8, and adds many further names that resolve to those numbers.
 */
namespace MivaVex.SecurityManager.Base.Enums
{
    using System.ComponentModel;

    // TS type declaration not needed. Currently used only for Teams channels
    public enum SharingLinkKindEnum
    {
        /// <summary>
        /// Uninitialized is 0, so a kind that was never set reads as Uninitialized; the name None
        /// gives the same value.
        /// </summary>
        Uninitialized = 0,

        /// <summary>
        /// Direct (1) has no label, and no extra name maps to it.
        /// </summary>
        Direct = 1,

        /// <summary>
        /// Kinds 2 to 8 share their numbers with the like-named members of
        /// SharingLinkTypeFilterEnum, where 0 is All instead of Uninitialized.
        /// </summary>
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
        AnonymousEditPasswordProtected = 8,
        /// <summary>
        /// From OwnerShareLink (9) to NoExpEmailEdit (19) the kinds have no labels; among them only
        /// ExternalSpecific has an extra name.
        /// </summary>
        OwnerShareLink = 9,
        OwnerMailTo = 10,
        OwnerDefaultShareLink = 11,
        ExternalSpecific = 12,
        OrganizationReview = 13,
        /// <summary>
        /// FlexibleEdit (14) is a value of its own, not an alias of Flexible (6).
        /// </summary>
        FlexibleEdit = 14,
        PeopleInContextView = 15,
        PeopleInContextEdit = 16,
        Formvalidation = 17,
        NoExpEmailView = 18,
        NoExpEmailEdit = 19,

        // Names other parts use for the members above: each stands for the same value.
        None = Uninitialized,
        /// <summary>
        /// Enum.Parse of "AnyoneWithTheLink" or "ViewAnonymous" gives 4, the same as AnonymousView,
        /// and 4 has the same label under each of these names.
        /// </summary>
        [Description("Anyone with access to the shared link can view")] AnyoneView = AnonymousView,
        [Description("Anyone with access to the shared link can view")] AnyoneWithTheLink = AnonymousView,
        [Description("Anyone with access to the shared link can view")] ViewAnonymous = AnonymousView,
        [Description("Anyone with access to the shared link can view")] AnonymousViewALL = AnonymousView,
        [Description("Anyone with access to the shared link can edit")] AnyoneEdit = AnonymousEdit,
        [Description("Anyone with access to the shared link can edit")] EditAnonymous = AnonymousEdit,
        [Description("Anyone with access to the shared link can edit")] AnonymousEditALL = AnonymousEdit,
        [Description("People in company with access to the shared link can view")] CompanyView = OrganizationView,
        [Description("People in company with access to the shared link can view")] PeopleWithTheLink = OrganizationView,
        [Description("People in company with access to the shared link can view")] OrganizationViewALL = OrganizationView,
        [Description("People in company with access to the shared link can edit")] CompanyEdit = OrganizationEdit,
        [Description("People in company with access to the shared link can edit")] EditOrganization = OrganizationEdit,
        [Description("People in company with access to the shared link can edit")] OrganizationEditALL = OrganizationEdit,
        [Description("Specific people with access to the shared link can view or edit")] PeopleSpecific = Flexible,
        [Description("Specific people with access to the shared link can view or edit")] SpecificPeople = Flexible,
        /// <summary>
        /// The view, edit and review "ALL" names for specific people all equal Flexible (6), so
        /// once parsed, which of the three was used cannot be recovered.
        /// </summary>
        [Description("Specific people with access to the shared link can view or edit")] SpecificPeopleViewALL = Flexible,
        [Description("Specific people with access to the shared link can view or edit")] SpecificPeopleEditALL = Flexible,
        [Description("Specific people with access to the shared link can view or edit")] SpecificPeopleReviewALL = Flexible,
        ExternalUsers = ExternalSpecific
    }
}
