/*
 * Checks that the caller may access a SharePoint object's site before returning its drill path,
 * and lists an object's children as tree nodes in a fixed order. For the access check, the object
 * is loaded first to get its tenant and connected site. The security context is then asked for
 * that tenant's site permissions, and UnauthorizedSiteAccessException is thrown when the site
 * cannot be accessed. Children are loaded from the repository, mapped through AutoMapper to the
 * requested node type, and sorted.
 */
using AutoMapper;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Exceptions;
using MivaVex.SecurityManager.Business.Services.Contracts;

namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    public class SharePointObjectService : ISharePointObjectService
    {
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        private readonly IMapper _mapper;

        public SharePointObjectService(ISharePointObjectsRepository sharePointObjectsRepository, IMapper mapper)
        {
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _mapper = mapper;
        }

        public Task<string> GetSiteDrillPathFromSpObjectDatabaseIdAsync(int databaseId, IPointSecurityContext pointSecurityContext)
        {
            // The object must be loaded before the check because its TenantID and ConnectedSiteID
            // feed the permission lookup. This call blocks until the load completes.
            SharePointObjectInfo spObject = _sharePointObjectsRepository.GetSharePointObjectByIdAsync(databaseId).GetAwaiter().GetResult();

            if (!pointSecurityContext.GetSitePermissions(spObject.TenantID).CanAccessObject(spObject.ConnectedSiteID))
            {
                throw new UnauthorizedSiteAccessException(spObject.ConnectedSiteID);
            }

            // Reached only after the check passes. The repository's task is returned as-is rather
            // than awaited.
            return _sharePointObjectsRepository.GetSiteDrillPathFromSpObjectDatabaseIdAsync(databaseId);
        }

        public async Task<List<T>> GetSpObjectChildrenTyped<T>(int parentSpObjectDatabaseId)
            where T : BaseSpObjectTreeNode
        {
            // Sites get a sort key of 100 and every other type uses its enum's int value. Sites
            // therefore sort after any type whose value is below 100, and names break ties. For
            // example, children of types 1 and 2 come first, then sites, each group ordered by
            // Name.
            return _mapper.Map<List<T>>(await _sharePointObjectsRepository.GetChildrenObjects(parentSpObjectDatabaseId))
                .OrderBy(x => x.SharePointObjectType == SharePointObjectTypeEnum.Site ? 100 : (int)x.SharePointObjectType).ThenBy(x => x.Name)
                .ToList();
        }
    }
}
