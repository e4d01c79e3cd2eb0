using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.SPO.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.SPO.Graph.GraphLoaders
{
    /// <summary>
    /// Many parameters are optional; a null sharePointRootUrl leaves the root URL to be found by
    /// the loader.
    /// </summary>
    public interface IGroupGraphLoader : IGraphLoaderBase
    {
        /// <summary>
        /// Keys and values are both Guids, one per group and its site.
        /// </summary>
        Task<Dictionary<Guid, Guid>> GetGroupSharePointSiteUrlsAsync(string sharePointRootUrl = null);

        /// <summary>
        /// All flags default to false, so a bare call returns groups without team, member or
        /// deletion data.
        /// </summary>
        Task<IEnumerable<IMsGraphGroup>> GetGroupsAsync(bool unifiedOnly = false, bool checkTeams = false, bool loadFullTeamsData = false, bool countMembers = false, bool deletedGroups = false, string sharePointRootUrl = null);

        Task<List<IMsGraphGroup>> GetDeletedUnifiedGroupsAsync();
        /// <summary>
        /// Group IDs not found are reported in the result rather than thrown.
        /// </summary>
        Task<IGraphGroupLoadResult> GetOffice365WorkerGroupData(List<Guid> groupGuids);
        Task<string> GetChannelFilesFolder(string channelId, Guid teamGuid);

        /// <summary>
        /// Trying to retrieving the "last activity time" of channels, i.e. when the latest message/reply was posted in a channel
        /// </summary>
        /// <param name="channels">List of Team-Channel GUIDs to retrieve last activity data</param>
        /// <returns>Dictionary. Channel ID as Key, LastActivityDate as Value</returns>
        Task<Dictionary<string, DateTime>> GetChannelsWithLastActivity(List<ChannelLastActivityData> channels);

        /// <summary>
        /// Given a list of <see cref="ChannelLastActivityData"/>-related data, checks if Teams channel activity
        /// logging is enabled via an EWS call. If you invoke a service call with at most 10 channel IDs, and it returns
        /// "false", it means that protected API is not correctly enabled,
        /// and you should bail out from other channel activity calls
        /// </summary>
        /// <param name="channels">Channel settings data from which the selection is made from</param>
        /// <returns>Returns a boolean indicating whether the Teams protected API is correctly enabled</returns>
        Task<bool> IsTeamsProtectedApiEnabled(List<ChannelLastActivityData> channels);


        /// <summary>
        /// Pass the returned delta token back on the next call.
        /// </summary>
        Task<(string deltaToken, List<Guid> unifiedGroupGuids, List<Guid> securityGroupGuids)> GetAllHardDeletedSecurityGroups(string deltaToken);

        /// <summary>
        /// Filter security and unified groups that have been hard deleted from the tenant
        /// </summary>
        /// <param name="groupObjectIds">The Object Ids of the security groups to be filtered from deleted groups</param>
        /// <returns>Returns a tuple of 2 list. The first list contains the unified deleted groups while the second conatins the deleted secturity groups</returns>
        Task<(List<Guid> unifiedGroupGuids, List<Guid> securityGroupGuids)> FilterDeletedSecurityGroups(List<Guid> groupObjectIds);
    }
}
