/*
 * Builds ClientObjectIdentity values from database ids by reading each id's SharePoint object path
 * and the site type of its site collection. The single-id method fetches the path and then looks
 * up only that one site's info. The batch method loads every site info for a tenant once and
 * reuses it for each id. Both pass the path and the site type to a shared private builder, which
 * picks the ids, guids and URL out of the path nodes.
 */
using MivaVex.SecurityManager.Base.Model;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Governance.PermissionManagement
{
    public class ObjectIdentityService : IObjectIdentityService
    {
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        private readonly ISitesRepository _sitesRepository;

        public ObjectIdentityService(ISharePointObjectsRepository sharePointObjectsRepository, ISitesRepository sitesRepository)
        {
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _sitesRepository = sitesRepository;
        }

        public async Task<ClientObjectIdentity> CreateClientObjectIdentity(int databaseId)
        {
            // The first node of this path supplies the tenant and the site collection used for the
            // site lookup below.
            var path = (await _sharePointObjectsRepository.GetPathFromSiteCollection(databaseId))?.ToList();
            if (path == null || path.Count == 0)
            {
                // With no path, an empty identity is returned rather than null.
                return new ClientObjectIdentity();
            }

            var tenantId = path[0].TenantID;
            var siteId = path[0].SiteID;
            var siteInfos = await _sitesRepository.GetBasicSiteInfosByIdAsync(tenantId, default, new List<int> { siteId });

            // A site missing from the lookup counts as Classic, so the builder treats it as not
            // Modern.
            var isTeamSite = siteInfos.ContainsKey(siteId) ? siteInfos[siteId].SiteType : SiteTypeEnum.Classic;

            return createClientObjectIdentityFromPath(path, isTeamSite);
        }

        public async Task<IEnumerable<ClientObjectIdentity>> CreateClientObjectIdentities(List<int> databaseIds, int tenantId)
        {
            var objectIdentities = new List<ClientObjectIdentity>();

            // Site infos for the whole tenant are fetched once before the loop, instead of one
            // query per id.
            var siteInfos = await _sitesRepository.GetAllBasicSiteInfosByIdAsync(tenantId);

            foreach (var siteId in databaseIds)
            {
                var path = (await _sharePointObjectsRepository.GetPathFromSiteCollection(siteId))?.ToList();

                // An id with an empty path is skipped, and the loop goes on with the next id.
                if (path == null || path.Count == 0)
                {
                    continue;
                }

                var id = path[0].SiteID;

                var isTeamSite = siteInfos.ContainsKey(id) ? siteInfos[id].SiteType : SiteTypeEnum.Classic;
                var objectIdentity = createClientObjectIdentityFromPath(path, isTeamSite);
                objectIdentities.Add(objectIdentity);
            }

            return objectIdentities;
        }

        private ClientObjectIdentity createClientObjectIdentityFromPath(List<SharePointObjectNode> path, SiteTypeEnum siteType)
        {
            if (path == null || path.Count == 0)
            {
                return new ClientObjectIdentity();
            }

            // Only Modern counts as a team site; Classic and every other site type take the
            // classic branches below.
            bool isTeamSite = siteType == SiteTypeEnum.Modern;

            // DatabaseId, ObjectType, tenant and site collection come from the first node, and
            // ListItemSpId falls back from a ListItem node to a File node. For a Modern site, the
            // Web node's guid goes into ListSpId and SubsiteSpId stays null. For example, a path
            // of ListItem, List and Web gives the List guid as ListSpId on a classic site but the
            // Web guid on a Modern one.
            return new ClientObjectIdentity
            {
                DatabaseId = path.FirstOrDefault()?.ID,
                ObjectType = path.FirstOrDefault()?.SharePointObjectTypeID ?? default(SharePointObjectTypeEnum),
                ListItemSpId = path.FirstOrDefault(x => x.SharePointObjectTypeID == SharePointObjectTypeEnum.ListItem)?.SPGuid.ToString() ?? path.FirstOrDefault(x => x.SharePointObjectTypeID == SharePointObjectTypeEnum.File)?.SPGuid.ToString(),
                ListSpId = !isTeamSite ? path.FirstOrDefault(x => x.SharePointObjectTypeID == SharePointObjectTypeEnum.List)?.SPGuid.ToString() : path.FirstOrDefault(x => x.SharePointObjectTypeID == SharePointObjectTypeEnum.Web)?.SPGuid.ToString(),
                SubsiteSpId = !isTeamSite ? path.FirstOrDefault(x => x.SharePointObjectTypeID == SharePointObjectTypeEnum.Web)?.SPGuid.ToString() : null,
                SiteUrl = path.FirstOrDefault(x => x.IsRootWeb)?.Url,
                TenantDatabaseId = path.FirstOrDefault()?.TenantID ?? 0,
                SiteCollectionId = path.FirstOrDefault()?.SiteID ?? 0
            };
        }
    }
}
