namespace MivaVex.SecurityManager.Base.Enums.Audit
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

    /// <summary>
    /// Each value picks one "Loaded X of Y" message for a details page. None means no message.
    /// </summary>
    [TypeScript]
    public enum AuditInfoEnum
    {
        None = 0,

        ExternalUserAuditInfo = 1, // External users details page, audit messages - "Loaded X of Y external users"

        UniquePermissionsAuditInfo = 2, // Unique permissions details page, audit messages - "Loaded X of Y unique permissions"

        AnonymousAccessLinks = 3, // Report data message for Anonymous links page  - "Loaded X of Y anonymous sharing links"

        SharingLinks = 4, // Report data message for Sharing links page - "Loaded X of Y company sharing links" or "Loaded X of Y specific people sharing links"

        FlexibleLinks = 5, // Report data message for Flexible Links page - "Loaded X of Y flexible sharing links"

        UsersOverview = 6, // Report data message for Users Overview page  - "Loaded X of Y users"

        OrphanedUsersAuditInfo = 7, // Orphaned users collecting info page - "Loaded X of Y external users" or "Loaded X of Y internal users"

        StandardTeamChannel = 8, // Standard channels message for Teams details page  - "Loaded X of Y standard channels"

        PrivateTeamChannel = 9, // Private channels message for Teams details page  - "Loaded X of Y private channels"

        PermissionsReviewMembership = 10, // Access Review - users details page  - "Loaded X of Y owners" or "Loaded X of Y members"

        PermissionsReviewMembershipExternalUser = 11, // Access Review - users details page  - "Loaded X of Y users" when filtering for external users
        EditSharingLinkBroke = 12,
        PeopleEditSharingLinkBroke = 13,
        ViewSharingLinkBroke = 14,
        Info = 15,
        URL = 16,
        Protected = 17,
        Unprotected = 18,
        ChannelItems = 19,
        SharePointSiteItems = 20,
        PermissionsForExternalUser = 21,
        UserWithinTenant = 22,

        // Names other parts use for the members above: each stands for the same value.
        ExternalUsers = ExternalUserAuditInfo,
        ExternalUser = ExternalUserAuditInfo,
        UniquePermissions = UniquePermissionsAuditInfo,
        FlexibleAccessLinks = FlexibleLinks,
        UserOverview = UsersOverview,
        OrphanedUsers = OrphanedUsersAuditInfo,
        PrivateChannel = PrivateTeamChannel,
        GroupInternalUser = PermissionsReviewMembership,
        GroupExternalUser = PermissionsReviewMembershipExternalUser
    }
}
