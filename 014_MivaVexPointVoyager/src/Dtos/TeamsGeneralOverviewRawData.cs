using System.Collections.Generic;

namespace MivaVex.Point.Voyager.Dtos
{
    /// <summary>
    /// Represents the raw data for the Teams overview dashboard.
    /// </summary>
    public class TeamsGeneralOverviewRawData
    {
        /// <summary>
        /// Teams channel messages counts.
        /// </summary>
        public List<TeamsChannelsActivityCounts> ChannelMessageCounts { get; set; }

        /// <summary>
        /// Represents teams messages activity distribution by day of the week.
        /// </summary>
        public SiteVisitsWeeklyDistribution MessagesByDayDistribution { get; set; }
    }
}
