/*
 * Holds the thirteen team-setting changes an alert filter can pick, one bit each, so one value can
 * list any mix of them.
 */
namespace MivaVex.SecurityManager.Base.Enums.Alerts
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System;
    using System.ComponentModel;

    [TypeScript]
    [Flags]
    public enum AlertTeamSettingsFilterEnum
    {
        /// <summary>
        /// None (0) is the empty set; under Flags, ToString of 0 gives "None".
        /// </summary>
        None = 0,
        /// <summary>
        /// A combined value such as 3 (PrivacyChanged | TeamNameChanged) has no Description of its
        /// own, so each set bit has to be read on its own.
        /// </summary>
        [Description("Privacy changed")]
        PrivacyChanged = 1,
        [Description("Team name changed")]
        TeamNameChanged = 2,
        [Description("Allow guests to create and update channels")]
        GuestsCreateAndUpdateChannels = 4,
        /// <summary>
        /// Each member doubles the one before it, from 1 up to 4096, so no two share a bit; a new
        /// setting would take 8192.
        /// </summary>
        [Description("Allow guests to delete and restore channels")]
        GuestsDeleteChannels = 8,
        [Description("Allow members to create and update channels")]
        MembersCreateAndUpdateChannels = 16,
        [Description("Allow members to create private channels")]
        MembersCreatePrivateChannels = 32,
        [Description("Allow members to delete and restore channels")]
        MembersDeleteAndRestoreChannels = 64,
        [Description("Allow members to add and remove apps")]
        MembersAddAndRemoveApps = 128,
        [Description("Allow members to upload custom apps")]
        MembersUploadCustomApps = 256,
        [Description("Allow members to create, update, and remove tabs")]
        MembersCreateUpdateAndRemoveTabs = 512,
        [Description("Allow members to create, update, and remove connectors")]
        MembersCreateUpdateAndRemoveConnectors = 1024,
        [Description("Everyone can delete their messages")]
        MembersDeleteTheirMessage = 2048,
        [Description("Everyone can edit their messages")]
        MembersEditTheirMessage = 4096,
        /// <summary>
        /// All ORs all thirteen bits, giving 8191 (2 to the 13th, minus 1); a setting added above
        /// is not in All until it is also listed here.
        /// </summary>
        All = PrivacyChanged | TeamNameChanged | GuestsCreateAndUpdateChannels | GuestsDeleteChannels | MembersCreateAndUpdateChannels |
             MembersCreatePrivateChannels | MembersDeleteAndRestoreChannels | MembersAddAndRemoveApps | MembersUploadCustomApps |
             MembersCreateUpdateAndRemoveTabs | MembersCreateUpdateAndRemoveConnectors | MembersDeleteTheirMessage | MembersEditTheirMessage,

        // The name other parts use for All.
        ALL = All
    }
}
