using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Business.Services.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Services.Contracts
{
    /// <summary>
    /// Contract for membership of Teams private channels.
    /// </summary>
    public interface IUnifiedGroupsService
    {
        /// <summary>
        /// Gets users for private channels
        /// </summary>
        /// <param name="tenantId">ID of the tenant to which channels belong</param>
        /// <param name="channels">Private channels of which users are needed</param>
        /// <param name="pointSecurityContext">PointSecurityContext</param>
        /// <returns>Dict of channel database IDs and users in them</returns>
        Task<Dictionary<int, List<TeamChannelUser>>> GetPrivateChannelUsers(int tenantId,
            List<TeamChannelData> channels,
            IPointSecurityContext pointSecurityContext);

        /// <summary>
        /// Gets users for a private channel
        /// </summary>
        /// <param name="tenantId">ID of the tenant to which channel belongs</param>
        /// <param name="channelId">Private channel ID</param>
        /// <param name="pointSecurityContext">PointSecurityContext</param>
        /// <returns>Users in the channel</returns>
        Task<IEnumerable<TeamChannelUser>> GetPrivateChannelUsers(int tenantId,
            int channelId,
            IPointSecurityContext pointSecurityContext);
    }
}
