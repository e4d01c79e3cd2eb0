/*
 * Holds site kinds as bits, from ClassicSite (1) to Folder (1024), so one value can describe a
 * site that is several kinds at once. Many further names follow, each equal to one kind and
 * repeating its label, and Unknown takes a bit of its own at 2048.
 */
namespace MivaVex.SecurityManager.Base.Enums
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System;
    using System.ComponentModel;

    [TypeScript]
    [Flags]
    public enum SiteTypeEnum
    {
        /// <summary>
        /// None is 0 with an empty label; under Flags its name is shown only for a value with no
        /// bits set.
        /// </summary>
        [Description("")]
        None = 0,

        [Description("Site")]
        ClassicSite = 1,

        [Description("Microsoft 365 Group")]
        Group = 2,

        [Description("OneDrive")]
        OneDrive = 4,

        [Description("Private Channel")]
        PrivateChannel = 8,

        [Description("Microsoft Team")]
        Team = 16,

        [Description("Yammer")]
        Yammer = 32,

        /// <summary>
        /// GroupWithYammer is 34, the sum of Group (2) and Yammer (32), so a value with both bits
        /// prints as GroupWithYammer rather than as two names.
        /// </summary>
        [Description("Microsoft 365 Group With Yammer")]
        GroupWithYammer = 34,
        /// <summary>
        /// TeamSite (64) and the members after it have no Description; TeamSite has its own bit,
        /// apart from Team (16).
        /// </summary>
        TeamSite = 64,
        SharedChannel = 128,
        Planner = 256,
        Swayfiles = 512,
        Folder = 1024,

        // Names other parts use for the members above: each stands for the same value.
        [Description("OneDrive")] LibraryApp = OneDrive,
        /// <summary>
        /// All of these names equal OneDrive (4), so parsing "MySite" or "Personal" gives 4.
        /// </summary>
        [Description("OneDrive")] Onedrive = OneDrive,
        [Description("OneDrive")] OneDrives = OneDrive,
        [Description("OneDrive")] Personal = OneDrive,
        [Description("OneDrive")] PersonalSpace = OneDrive,
        [Description("OneDrive")] MySite = OneDrive,
        [Description("OneDrive")] Private = OneDrive,
        [Description("Site")] Classic = ClassicSite,
        [Description("Site")] Site = ClassicSite,
        [Description("Site")] SiteCollection = ClassicSite,
        [Description("Site")] Basic = ClassicSite,
        [Description("Site")] Root = ClassicSite,
        [Description("Site")] RootOrSubSite = ClassicSite,
        [Description("Site")] SPSite = ClassicSite,
        [Description("Site")] SPO = ClassicSite,
        [Description("Site")] SharePoint = ClassicSite,
        [Description("Site")] SharePointOnline = ClassicSite,
        [Description("Site")] SharePointOnlineSite = ClassicSite,
        [Description("Site")] Primary = ClassicSite,
        [Description("Site")] ClassicTeam = ClassicSite,
        [Description("Site")] RootClassicTeam = ClassicSite,
        [Description("Site")] CommunicationSite = ClassicSite,
        [Description("Site")] DocumentWorkspace = ClassicSite,
        [Description("Microsoft 365 Group")] O365Group = Group,
        [Description("Microsoft 365 Group")] UnifiedGroup = Group,
        [Description("Microsoft 365 Group")] Modern = Group,
        [Description("Microsoft 365 Group")] ModernTeamSite = Group,
        [Description("Microsoft 365 Group")] PointWorkspace = Group,
        /// <summary>
        /// SecurityGroup here equals Group (2); it has no tie to the SecurityGroupTypeEnum type.
        /// </summary>
        [Description("Microsoft 365 Group")] SecurityGroup = Group,
        [Description("Microsoft Team")] TeamsSite = Team,
        [Description("Microsoft Team")] TeamConnectedSite = Team,
        [Description("Microsoft Team")] OneNotePublicTeamsSite = Team,
        [Description("Microsoft Team")] OneNoteStandardTeamsSite = Team,
        [Description("Private Channel")] Channel = PrivateChannel,
        /// <summary>
        /// PublicChannel equals PrivateChannel (8), so the two cannot be told apart once stored as
        /// a number.
        /// </summary>
        [Description("Private Channel")] PublicChannel = PrivateChannel,
        SharedWithTeams = SharedChannel,

        // A type that is not known has a bit of its own: a second name for 0 would be written
        // into every other value's name (as in "Unknown, Team"), so no label could be found.
        [Description("")] Unknown = 2048
    }
}
