/*
 * Time spent on each phase of a group load: groups, members, Teams settings and channels.
 */
namespace MivaVex.SecurityManager.SPO.Graph
{
    public interface IGraphGroupLoadStats
    {
        double GroupFetchDuration { get; }
        double GroupMembersFetchDuration { get; }
        double TeamsSettingsFetchDuration { get; }
        double TeamsChannelFetchDuration { get; }
    }
}
