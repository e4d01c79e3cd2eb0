/*
 * Holds four separately settable durations for the group, member, Teams settings and Teams channel
 * fetch stages.
 */
namespace MivaVex.SecurityManager.SPO.Graph
{
    internal class GraphGroupLoadStats: IGraphGroupLoadStats
    {
        public double GroupFetchDuration {get; set;}
        public double GroupMembersFetchDuration { get; set; }
        public double TeamsSettingsFetchDuration { get; set; }
        public double TeamsChannelFetchDuration { get; set; }
    }
}
