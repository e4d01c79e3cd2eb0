/*
 * Numbers the preset filters for each tab in blocks of hundreds: sites near 0, users from 100,
 * roles at 200, groups and teams from 300, scheduled reports from 400 and alert history from 500.
 */
namespace MivaVex.SecurityManager.Base.Enums.Filters
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

    [TypeScript]
    public enum AdvancedFilteringTypeEnum
    {
        #region Sites tab

        None = 0,
        /// <summary>
        /// A member without a number takes the one before it plus one, so ClassicSite is 1,
        /// UnifiedGroup 2 and OneDrive 3.
        /// </summary>
        ClassicSite,
        UnifiedGroup,
        OneDrive,

        AllSites = 4,
        /// <summary>
        /// Counting carries on from AllSites = 4, which makes HubSites 13; inserting a member
        /// inside a block shifts every later value in it, so HubSites would become 14.
        /// </summary>
        RecentlyCreated,
        LargestSites,
        MostActiveSites,
        DeletedSites,
        ArchivedSites,
        InactiveSites,
        SitesWithExternalSharing,
        SitesWithAnonymousSharing,
        HubSites,

        #endregion

        #region Users tab

        AllUsers = 100,
        RecentlyAddedUsers,
        ExternalUsers,
        Administrators,
        LicensedUsers,
        UnlicensedUsers,
        SignInAllowed,
        SignInBlocked,
        DeletedUsers,
        InactiveUsers,

        #endregion

        #region Roles tab

        RoleBasedSecurityFilter = 200,

        #endregion

        #region Groups & Teams tab

        AllGroupsAndTeams = 300,
        AllGroups,
        AllTeams,
        DeletedGroups,
        ArchivedGroups,

        /// <summary>
        /// TeamsWithPrivateChannels continues the count at 305, after ArchivedGroups at 304.
        /// </summary>
        TeamsWithPrivateChannels,
        RecentlyCreatedGroups,
        InactiveGroups,
        GroupsWithGuests,

        #endregion

        #region Scheduled Reports

        AllScheduledReportsSubscriptions = 400,
        MyScheduledReportsSubscriptions,

        #endregion

        #region Alerts history

        AllAlertsHistory = 500,
        ActiveAlertsHistory,
        ResolvedAlertsHistory,

        #endregion


        // Names other parts use for the members above: each stands for the same value.
        ClassicOnly = ClassicSite,
        IsClassic = ClassicSite,
        GroupBasedOnly = UnifiedGroup,
        IsGroup = UnifiedGroup,
        OneDriveOnly = OneDrive,
        IsOneDrive = OneDrive,
        SecurityRoles = RoleBasedSecurityFilter
    }
}
