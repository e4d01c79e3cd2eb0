/*
 * Lists every alert type as a fixed number with a display label, grouped by hundreds: site and
 * SharePoint group changes below 100, files from 100, Teams from 200, sharing from 300, users and
 * roles from 400, lists from 500, group membership at 1000 and sign-ins at 2000.
 */
namespace MivaVex.SecurityManager.Base.Enums.Alerts
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System.ComponentModel;

    /// <summary>
    /// There is no Flags attribute, and numbers like 101 and 103 are not bit sets, so OR-ing two
    /// types gives no meaningful value.
    /// </summary>
    [TypeScript]
    public enum AlertTypeEnum
    {
        /// <summary>
        /// The numbers are explicit, so a new type takes a free number in its block; changing a
        /// number changes the integer that casts and numeric serialization carry for that type.
        /// </summary>
        [Description("Site Administrators Changed")]
        SiteAdminChanges = 1,
        /// <summary>
        /// No member has the value 2, so a cast from 2 gives an unnamed value whose ToString is
        /// "2".
        /// </summary>
        [Description("Changed Sharing Policy")]
        ChangedSharingPolicy = 3,
        [Description("Created Site Collection")]
        CreatedSiteCollection = 4,
        [Description("Deleted Site")]
        DeletedSite = 5,
        [Description("Renamed Site")]
        RenamedSite = 6,
        [Description("Added User or Group to SharePoint Group")]
        AddedUserOrGroupToSharePointGroup = 7,
        [Description("Created SharePoint Group")]
        CreatedSharePointGroup = 8,
        [Description("Deleted SharePoint Group")]
        DeletedSharePointGroup = 9,
        [Description("Updated SharePoint Group")]
        UpdatedSharePointGroup = 10,
        /// <summary>
        /// File and folder events start at 100 and run without gaps to 110.
        /// </summary>
        [Description("Accessed File")]
        AccessedFile = 100,
        [Description("Checked in File")]
        CheckedInFile = 101,
        [Description("Checked out File")]
        CheckedOutFile = 102,
        [Description("Copied File")]
        CopiedFile = 103,
        [Description("Detected Malware in File")]
        MalwareDetectedInFile = 104,
        [Description("Downloaded File")]
        DownloadedFile = 105,
        [Description("Moved File")]
        MovedFile = 106,
        [Description("Uploaded File")]
        UploadedFile = 107,
        [Description("Created Folder")]
        CreatedFolder = 108,
        [Description("Changed File or Folder")]
        FileOrFolderChanged = 109,
        [Description("External User File Activity")]
        ExternalUserFileActivity = 110,
        /// <summary>
        /// Teams events run from 200 to 213.
        /// </summary>
        [Description("Added Bot to Team")]
        AddedBotToTeam = 200,
        [Description("Removed Bot from Team")]
        RemovedBotFromTeam = 201,
        [Description("Added Channel")]
        AddedChannel = 202,
        [Description("Deleted Channel")]
        DeletedChannel = 203,
        [Description("Added Connector")]
        AddedConnector = 204,
        [Description("Updated Connector")]
        UpdatedConnector = 205,
        [Description("Removed Connector")]
        RemovedConnector = 206,
        [Description("Added Tab")]
        AddedTab = 207,
        [Description("Updated Tab")]
        UpdatedTab = 208,
        [Description("Removed Tab")]
        RemovedTab = 209,
        [Description("Created Team")]
        CreatedTeam = 210,
        [Description("Deleted Team")]
        DeletedTeam = 211,
        [Description("Changed Team Settings")]
        ChangedTeamSettings = 212,
        [Description("Changed Channel Settings")]
        ChangedChannelSettings = 213,
        /// <summary>
        /// Sharing events take 300 to 302.
        /// </summary>
        [Description("Shared File or Folder")]
        SharedFileOrFolder = 300,
        [Description("Shared File or Folder Externally")]
        SharedFileOrFolderExternally = 301,
        [Description("Shared With Everyone")]
        SharedWithEveryone = 302,
        /// <summary>
        /// User and role events take 400 to 403; list events follow at 500 and 501.
        /// </summary>
        [Description("Added User")]
        AddedUser = 400,
        [Description("Deleted User")]
        DeletedUser = 401,
        [Description("Added User to Role")]
        AddedUserToRole = 402,
        [Description("Removed User from Role")]
        RemovedUserFromRole = 403,
        [Description("Created List")]
        CreatedList = 500,
        [Description("Deleted List")]
        DeletedList = 501,
        /// <summary>
        /// Membership events for groups and teams sit at 1000 and 1001.
        /// </summary>
        [Description("Added Member")]
        GroupAndTeamMembersAdded = 1000,
        [Description("Removed Member")]
        GroupAndTeamMembersRemoved = 1001,
        /// <summary>
        /// Sign-in events take 2000 to 2003, internal and external users each with a success and a
        /// failure.
        /// </summary>
        [Description("User Logged in")]
        UserLoggedIn = 2000,
        [Description("User Login Failed")]
        UserLoginFailed = 2001,
        [Description("External User Logged in")]
        ExternalUserLoggedIn = 2002,
        [Description("External User Login Failed")]
        ExternalUserLoginFailed = 2003,
    }
}
