using System.Collections.Generic;

namespace MivaVex.Point.Voyager.Dtos
{
    /// <summary>
    /// Represents teams channel messages activity.
    /// </summary>
    public class TeamsActivityCounts
    {
        /// <summary>
        /// The team or channel name.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// The team ID that the channel belongs to or the team ID itself.
        /// </summary>
        public string TeamId { get; set; }

        /// <summary>
        /// Total number of messages.
        /// </summary>
        public int TotalMessages { get; set; }

        /// <summary>
        /// Unique list of active users.
        /// </summary>
        public HashSet<string> ActiveUsers { get; set; }
    }

    /// <summary>
    /// A channel-level row. TeamId here is the parent team of ChannelId. ActiveUsers is not created
    /// by either class and is null until set; as a HashSet it holds each user once.
    /// </summary>
    public class TeamsChannelsActivityCounts : TeamsActivityCounts
    {
        /// <summary>
        /// The channel ID.
        /// </summary>
        public string ChannelId { get; set; }
    }
}
