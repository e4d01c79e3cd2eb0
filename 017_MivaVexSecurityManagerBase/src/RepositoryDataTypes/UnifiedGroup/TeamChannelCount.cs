namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup
{
    /// <summary>
    /// The number of channels of one team.
    /// </summary>
    public class TeamChannelCount
    {
        public int ConnectedUnifiedGroupID { get; set; }
        public int PrivateChannels { get; set; }
        public int StandardChannels { get; set; }
    }
}
