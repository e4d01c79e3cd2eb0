using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup
{
    /// <summary>
    /// One group row of a list: the site list fields, the group's connected site and whether it is a team.
    /// </summary>
    public class GroupListInfo : SiteListInfo
    {
        public int ReferenceConnectedSiteId { get; set; }
        public GroupListAdditionalData AdditionalData { get; set; } = new GroupListAdditionalData();
    }
}
