using System;
using MivaVex.SecurityManager.Base.Enums.SPO;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup
{
    /// <summary>
    /// A channel of a team; private and shared channels have a site of their own
    /// (ConnectedSiteId), standard ones keep their files in a folder (FolderSpId) of the team's
    /// site.
    /// </summary>
    public class TeamChannelData
    {
        public int ChannelDbId { get; set; }
        public string ChannelObjectId { get; set; }
        public int GroupDbId { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string Email { get; set; }
        public string WebUrl { get; set; }
        public ChannelPrivacyEnum? Privacy { get; set; }
        public Guid? FolderSpId { get; set; }
        public int? ConnectedSiteId { get; set; }
        public Guid? ConnectedSiteGuid { get; set; }
        public string ConnectedSiteUrl { get; set; }
    }
}
