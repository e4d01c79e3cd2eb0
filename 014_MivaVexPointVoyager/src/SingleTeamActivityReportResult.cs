/*
 * Holds the single team activity report's result: message counts per user and per channel, overall
 * totals, daily active-user counts and an optional nested result for a sub-range.
 */
using System.Collections.Generic;

namespace MivaVex.Point.Voyager
{
    public class SingleTeamActivityReportResult
    {
        /// <summary>
        /// Starts all three lists empty, so a new instance has no null lists and they stay non-null
        /// unless a value replaces them.
        /// </summary>
        public SingleTeamActivityReportResult()
        {
            ActiveUsers = new List<SingleTeamActivityActiveUser>();
            ActiveUsersByDate = new List<DateVisit>();
            ActiveChannels = new List<SingleTeamActivityActiveChannel>();
        }

        public List<SingleTeamActivityActiveUser> ActiveUsers { get; set; }
        public List<SingleTeamActivityActiveChannel> ActiveChannels { get; set; }
        public int ActiveChannelsCount { get; set; }
        public int TotalMessagesCount { get; set; }
        public int TotalMeetings { get; set; }
        public int UniqueActiveUsersCount { get; set; }
        public List<DateVisit> ActiveUsersByDate { get; set; }

        public SingleTeamActivityReportResult SubRangeResult { get; set; }
    }

    public class SingleTeamActivityActiveUser
    {
        public string DisplayName { get; set; }
        public string Username { get; set; }
        public int TotalMessages { get; set; }
    }

    public class SingleTeamActivityActiveChannel
    {
        public string DisplayName { get; set; }
        public string TeamId { get; set; }
        public string ChannelId { get; set; }
        public int TotalMessages { get; set; }
        /// <summary>
        /// A count of users active in this channel, unlike the list of the same name on the report
        /// result.
        /// </summary>
        public int ActiveUsers { get; set; }
    }
}
