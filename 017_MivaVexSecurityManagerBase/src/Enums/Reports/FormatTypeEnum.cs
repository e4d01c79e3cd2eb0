/*
 * Cell and value formatting kinds, with explicit numbers from 19 on and a set of alias names that
 * reuse existing values.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums.Reports
{
    [TypeScript]
    public enum FormatTypeEnum
    {
        /// <summary>
        /// None is 0 and the default; Email and ExternalLink take 1 and 2 implicitly.
        /// </summary>
        None,
        Email,
        ExternalLink,
        /// <summary>
        /// Numbering jumps from 2 to 19. The values 3 to 18, 20, 21, 23 and 57 have no member, so
        /// Enum.IsDefined is false for those integers cast to this type.
        /// </summary>
        ByteDataSize = 19,
        PrincipalIcon = 22,
        DrillLink = 24,
        DrillToLinkedLink = 25,
        Boolean = 26,
        Date = 27,
        IconOnly = 28,
        SignInStatus = 29,
        MBDataSize = 30,
        Trending = 31,
        MbDataSizeTrending = 32,
        NotificationAction = 33,
        SyncStatus = 34,
        Decimals = 35,
        Activity = 36,
        SitePermissionsReviewTaskStatus = 37,
        UsersList = 38,
        UnresolvedStatus = 39,
        InactiveContentCompletedBy = 40,
        LifecycleManagementMonitoring = 41,
        MultipleAccess = 42,
        NewMember = 43,
        ActionDetails = 44,
        ActionError = 45,
        UserAccessDetails = 46,
        ActionDetailsTextOnly = 47,
        ActionErrorTextOnly = 48,
        UserAccessDetailsIconsOnly = 49,
        SubscriptionLastRun = 50,
        SubscriptionRecurrence = 51,
        ActiveReviewers = 52,
        ReviewingStatus = 53,
        AlertHistoryStatus = 54,
        AlertHistoryViewDetails = 55,
        SiteType = 56,
        Currency = 58,
        ProgressBar = 59,
        Policy = 60,
        InlineAction = 61,
        ActivityBoolean = 62,
        MaxOwnersPolicy = 63,
        MinOwnersPolicy = 64,
        ApplyPolicyOnSite = 65,
        PolicyViolationDetails = 66,
        OrphanedGroupsAndTeamsPolicyVoting = 67,
        Vote = 68,
        OrphanedGroupsAndTeamsVoteResult = 69,
        TaskStatus  = 70,
        Status = 71,

        // Names other parts use for the members above: each stands for the same value.
        BooleanToWord = Boolean,
        /// <summary>
        /// Aliases add no new numbers: ByteSize is 19 like ByteDataSize, and a name lookup for 19
        /// may return either name, which matters to any code that compares ToString text.
        /// </summary>
        ByteSize = ByteDataSize,
        Decimal = Decimals,
        DrillableChipSingle = UnresolvedStatus,
        InlineUserList = UsersList,
        MegaByteSize = MBDataSize,
        NotificationActionIconOnly = NotificationAction,
        SignInStatusIconOnly = SignInStatus,
        SubmenuList = UserAccessDetails,
        SyncStatusIconOnly = SyncStatus,
        UserAccessDetailsIconOnly = UserAccessDetailsIconsOnly,
        YesNoIcon = MultipleAccess
    }
}
