using Newtonsoft.Json.Linq;
using MivaVex.SecurityManager.Base.DTO.Sites;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.TableTypes;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Services.Contracts
{
    /// <summary>
    /// Contract for site roles, site collection administrators and mapping between sites and
    /// SharePoint objects.
    /// </summary>
    public interface ISiteService
    {
        /// <summary>
        /// Keyed by an int id, one full control role entry per key.
        /// </summary>
        Task<Dictionary<int, SharePointSiteRolesDto>> GetAllFullControlSharePointSiteRoles();
        Task<IEnumerable<SharePointSiteRolesDto>> GetSharePointSiteRolesBySiteId(int siteCollectionId);
        Task<IEnumerable<SharePointSiteRolesDto>> GetSitePermissionRolesForSpObject(int spObjectId);
        Task<IEnumerable<SharePointSiteRolesDto>> GetAssignableSitePermissionRolesForSpObject(int spObjectId);
        Task<Dictionary<string, JToken>> GetFullControlPermissionMapForSiteId(int siteCollectionId);
        /// <summary>
        /// Returned untyped as object, so callers must know the shape the implementation builds.
        /// </summary>
        Task<object> GetSpGroupsAndPermissionRolesForSpObject(int tenantId, int spObjectId);

        Task<IEnumerable<SiteCollectionAdministratorInfo>> GetSiteAdministrators(int tenantId, int siteId);

        /// <summary>
        /// Get all site IDs that are connected to supplied root web SPO IDs
        /// </summary>
        /// <param name="rootWebSpObjectIds"></param>
        /// <returns></returns>
        Task<List<int>> GetSiteIdsFromRootWebs(int tenantId, List<int> rootWebSpObjectIds);
        Task<int> GetSiteIdFromSharePointObject(int spObjectId);

        /// <summary>
        /// Add SC admins to existing collection of admins. Users are granted Full access to whole site collection
        /// </summary>
        /// <param name="siteAdmins"></param>
        Task AddSiteAdmins(IEnumerable<SiteAdminEntry> siteAdmins);


        /// <summary>
        /// Remove SC admins from existing SC admin collection
        /// </summary>
        /// <param name="siteAdmins"></param>
        Task RemoveSiteAdmins(IEnumerable<SiteAdminEntry> siteAdmins);
    }
}
