using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Services.Contracts
{
    /// <summary>
    /// Contract for navigating stored SharePoint objects by their database ids.
    /// </summary>
    public interface ISharePointObjectService
    {
        /**
       * Get the drill path of a site by interating through the parents of the supplied SiteDatabaseID
       */
        Task<string> GetSiteDrillPathFromSpObjectDatabaseIdAsync(int databaseId, IPointSecurityContext pointSecurityContext);
        /// <summary>
        /// Only children assignable to the requested tree node type are returned as T.
        /// </summary>
        Task<List<T>> GetSpObjectChildrenTyped<T>(int parentSpObjectDatabaseId) where T : BaseSpObjectTreeNode;
    }
}
