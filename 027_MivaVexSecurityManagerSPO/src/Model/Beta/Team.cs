namespace MivaVex.SecurityManager.SPO.Model.Beta
{
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Microsoft.Graph;

    /// <summary>
    /// The Team.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Team : Microsoft.Graph.Entity
    {
        /// <summary>
        /// Gets or sets web url.
        /// The url which points to the Microsoft Teams user interface of team.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "webUrl", Required = Required.Default)]
        public string WebUrl { get; set; }

        /// <summary>
        /// Gets or sets MemberSettings.
        /// Settings to configure whether members can perform certain action, for example, create channels and add bots, in the team.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "memberSettings", Required = Required.Default)]
        public Microsoft.Graph.TeamMemberSettings MemberSettings { get; set; }

        /// <summary>
        /// Gets or sets GuestSettings.
        /// Settings to configure if and how guests can interact within the team.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "guestSettings", Required = Required.Default)]
        public global::MivaVex.SecurityManager.SPO.Model.Beta.TeamGuestSettings GuestSettings { get; set; }

        /// <summary>
        /// Gets or sets MessagingSettings.
        /// Settings to configure messaging and mentions in the team.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "messagingSettings", Required = Required.Default)]
        public Microsoft.Graph.TeamMessagingSettings MessagingSettings { get; set; }

        /// <summary>
        /// Gets or sets FunSettings.
        /// Settings to configure use of Giphy, memes, and stickers in the team.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "funSettings", Required = Required.Default)]
        public Microsoft.Graph.TeamFunSettings FunSettings { get; set; }

        /// <summary>
        /// Gets or sets isArchived.
        /// Indicates whether the team is in read-only mode.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "isArchived", Required = Required.Default)]
        public bool? IsArchived { get; set; }

        /// <summary>
        /// Gets or sets channels.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "channels", Required = Required.Default)]
        public IEnumerable<global::MivaVex.SecurityManager.SPO.Model.Beta.Channel> Channels { get; set; }
    }
}
