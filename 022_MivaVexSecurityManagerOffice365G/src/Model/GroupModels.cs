/*
 * Data shapes that turn Microsoft Graph channels and groups into flat table entries. Each
 * constructor reads from a Graph object and fills the entry's properties. Missing nested team
 * settings become false, or "Moderate" for the Giphy rating. Identifiers are derived through
 * O365ModelHelper rather than copied directly. UnifiedGroupUsers holds no Graph data and links
 * integer group and user ids with an owner flag.
 */
using Microsoft.Graph;
using MivaVex.SecurityManager.SPO.Model.Beta;
using MivaVex.SecurityManager.SPO.Graph;
using System;
using SPO = MivaVex.SecurityManager.SPO;

namespace MivaVex.SecurityManager.Office365GroupsWorker.Model
{
    public class TeamsChannelTableEntry
    {
        /// <summary>
        /// The channel id is extracted from the channel's WebUrl by the helper, not taken from
        /// channel.Id.
        /// </summary>
        public TeamsChannelTableEntry(Microsoft.Graph.Channel channel, Guid groupObjectId)
        {
            ChannelDescription = channel.Description;
            ChannelName = channel.DisplayName;
            ChannelObjectID = O365ModelHelper.ExtractChannelGuidFromWebUrl(channel.WebUrl);
            GroupObjectID = groupObjectId;
            Email = channel.Email;
            WebUrl = channel.WebUrl;
            // A null MembershipType compares unequal to Private, so it maps to 0 like a standard
            // channel.
            Privacy = channel.MembershipType == ChannelMembershipType.Private ? 1 : 0;
            // No folder is known when the entry is built from Graph.
            FolderSpID = null;
        }

        public Guid GroupObjectID { get; set; }

        public string ChannelObjectID { get; set; }

        public string ChannelName { get; set; }

        public string ChannelDescription { get; set; }

        public string Email { get; set; }

        public string WebUrl { get; set; }

        public int? Privacy { get; set; }

        public Guid? FolderSpID { get; set; }
    }

    public class TeamsSettingsTableEntry
    {
        /// <summary>
        /// teamSettings.Id must be a Guid string; the Guid constructor throws on any other format.
        /// </summary>
        public TeamsSettingsTableEntry(IMsGraphGroup teamSettings)
        {
            GroupObjectId = new Guid(teamSettings.Id);
            // Each boolean falls back to false when TeamData, the settings object or the value
            // itself is null.
            FunAllowCustomMemes = teamSettings.TeamData?.FunSettings?.AllowCustomMemes ?? false;
            FunAllowGiphy = teamSettings.TeamData?.FunSettings?.AllowGiphy ?? false;
            FunAllowStickersAndMemes = teamSettings.TeamData?.FunSettings?.AllowStickersAndMemes ?? false;
            // When a rating is present, it is cast to the beta GiphyRatingType and stored by name.
            // When TeamData, FunSettings or the rating is null, "Moderate" is stored, so a group
            // with no team data gets "Moderate" here.
            FunGiphyContentRating = teamSettings.TeamData?.FunSettings?.GiphyContentRating != null ? ((SPO.Model.Beta.GiphyRatingType?)teamSettings.TeamData?.FunSettings?.GiphyContentRating)?.ToString() : SPO.Model.Beta.GiphyRatingType.Moderate.ToString();
            GuestAllowCreateUpdateChannels = teamSettings.TeamData?.GuestSettings?.AllowCreateUpdateChannels ?? false;
            GuestAllowDeleteChannels = teamSettings.TeamData?.GuestSettings?.AllowDeleteChannels ?? false;
            MemberAllowAddRemoveApps = teamSettings.TeamData?.MemberSettings?.AllowAddRemoveApps ?? false;
            MemberAllowCreateUpdateChannel = teamSettings.TeamData?.MemberSettings?.AllowCreateUpdateChannels ?? false;
            MemberAllowCreateUpdateRemoveConnectors = teamSettings.TeamData?.MemberSettings?.AllowCreateUpdateRemoveConnectors ?? false;
            MemberAllowCreateUpdateRemoveTabs = teamSettings.TeamData?.MemberSettings?.AllowCreateUpdateRemoveTabs ?? false;
            MemberAllowDeleteChannels = teamSettings.TeamData?.MemberSettings?.AllowDeleteChannels ?? false;
            MessagingAllowChannelMention = teamSettings.TeamData?.MessagingSettings?.AllowChannelMentions ?? false;
            MessagingAllowOwnerDeleteMessages = teamSettings.TeamData?.MessagingSettings?.AllowOwnerDeleteMessages ?? false;
            MessagingAllowTeamMentions = teamSettings.TeamData?.MessagingSettings?.AllowTeamMentions ?? false;
            MessagingAllowUserDeleteMessages = teamSettings.TeamData?.MessagingSettings?.AllowUserDeleteMessages ?? false;
            MessagingAllowUserEditMessages = teamSettings.TeamData?.MessagingSettings?.AllowUserEditMessages ?? false;
            IsArchived = teamSettings.TeamData?.IsArchived ?? false;
            // Null when the group has no team data.
            WebURL = teamSettings.TeamData?.WebUrl;
        }

        public Guid GroupObjectId { get; set; }

        public string WebURL { get; set; }

        public bool IsArchived { get; set; }

        public bool MemberAllowCreateUpdateChannel { get; set; }

        public bool MemberAllowDeleteChannels { get; set; }

        public bool MemberAllowAddRemoveApps { get; set; }

        public bool MemberAllowCreateUpdateRemoveTabs { get; set; }

        public bool MemberAllowCreateUpdateRemoveConnectors { get; set; }

        public bool GuestAllowCreateUpdateChannels { get; set; }

        public bool GuestAllowDeleteChannels { get; set; }

        public bool MessagingAllowUserEditMessages { get; set; }

        public bool MessagingAllowUserDeleteMessages { get; set; }

        public bool MessagingAllowOwnerDeleteMessages { get; set; }

        public bool MessagingAllowTeamMentions { get; set; }

        public bool MessagingAllowChannelMention { get; set; }

        public bool FunAllowGiphy { get; set; }

        public string FunGiphyContentRating { get; set; }

        public bool FunAllowStickersAndMemes { get; set; }

        public bool FunAllowCustomMemes { get; set; }
    }

    public class UnifiedGroupObjectEntry
    {
        /// <summary>
        /// Allows an entry to be created and filled property by property.
        /// </summary>
        public UnifiedGroupObjectEntry() { }

        public UnifiedGroupObjectEntry(IMsGraphGroup group)
        {
            // Throws if group.Id is not a Guid string.
            UnifiedGroupObjectID = new Guid(group.Id);
            Email = group.Mail;
            ProxyAddresses = group.ProxyAddresses;
            Name = group.DisplayName;
            Description = group.Description;
            Visibility = group.Visibility;
            // The helper is given the whole group object, not just a URL.
            AuditTeamGuid = O365ModelHelper.ExtractTeamAuditGuidFromWebUrl(group);
            // Not read from Graph; always 0 when the entry is built from a group.
            GroupID = 0;
            CreatedOn = group.CreatedDateTime;
            // The same helper gives both names; the flag is true for the owner group and false for
            // the member group.
            OwnerGroupName = O365ModelHelper.GetSecurityGroupIdentifier(group, true);
            MemberGroupName = O365ModelHelper.GetSecurityGroupIdentifier(group, false);
        }

        public Guid UnifiedGroupObjectID { get; set; }

        public int GroupID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Email { get; set; }

        public string Visibility { get; set; }

        public string ProxyAddresses { get; set; }

        public DateTime CreatedOn { get; set; }

        public string AuditTeamGuid { get; set; }

        public string MemberGroupName { get; set; }

        public string OwnerGroupName { get; set; }
    }

    public class UnifiedGroupUsers
    {
        /// <summary>
        /// GroupID and UserID are integer ids, unlike the Guid object ids in the other entries.
        /// </summary>
        public int GroupID { get; set; }

        public int UserID { get; set; }

        /// <summary>
        /// Distinguishes owner rows from member rows for the same group.
        /// </summary>
        public bool IsOwner { get; set; }
    }
}
