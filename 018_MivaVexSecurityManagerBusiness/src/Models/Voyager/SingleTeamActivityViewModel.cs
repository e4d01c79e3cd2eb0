/*
 * Activity summary for one team: most active users and channels, counts of channels, messages,
 * meetings and unique users, active users per date, and an activity percentage.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class SingleTeamActivityViewModel
    {
        /// <summary>
        /// Creates both lists and the dictionary up front, so a new instance starts with empty
        /// collections instead of nulls.
        /// </summary>
        public SingleTeamActivityViewModel()
        {
            MostActiveUsers = new List<TeamsActivityTopActiveUserViewModel>();
            ActiveUsersByDate = new Dictionary<string, int>();
            MostActiveChannels = new List<TeamsActivityTopActiveChannelViewModel>();
        }
        public List<TeamsActivityTopActiveUserViewModel> MostActiveUsers { get; set; }
        public List<TeamsActivityTopActiveChannelViewModel> MostActiveChannels { get; set; }
        public int ActiveChannelsCount { get; set; }
        public int TotalMessagesCount { get; set; }
        public int TotalMeetings { get; set; }
        public int UniqueActiveUsersCount { get; set; }
        public Dictionary<string, int> ActiveUsersByDate { get; set; }
        /// <summary>
        /// Judged by UniqueActiveUsersCount alone, so messages or meetings without active users
        /// still read as empty.
        /// </summary>
        public bool IsEmpty => UniqueActiveUsersCount == 0;
        public double UserActivityPercentage { get; set; }
    }
}
