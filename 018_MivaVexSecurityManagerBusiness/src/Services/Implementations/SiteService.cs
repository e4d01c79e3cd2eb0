/*
 * Reads site roles, site administrators and site ids from the repositories, and passes
 * administrator additions and removals straight through. The role methods chain together. The
 * object's site id is resolved first, then that site's roles are loaded and roles with a null
 * Description are dropped. The assignable variant also removes roles matching the limited-access
 * base permission constant. GetSpGroupsAndPermissionRolesForSpObject joins the object's SharePoint
 * group assignments with that assignable list. Repository calls that accept a token receive
 * CancellationToken.None, so nothing started here can be cancelled by the caller.
 */
using AutoMapper;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.DTO.Sites;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.TableTypes;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.HierarchyTreeViewModels;
using MivaVex.SecurityManager.Business.Services.Contracts;

namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    public class SiteService : ISiteService
    {
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        private readonly ISitesRepository _siteRepository;
        private readonly IMapper _mapper;
        /// <summary>
        /// Any role whose BasePermissionId equals this constant is excluded from the assignable
        /// role list.
        /// </summary>
        private const long LONG_LimitedAccessBasePermissionId = 822095872L;

        public SiteService(ISitesRepository sitesRepository, ISharePointObjectsRepository sharePointObjectsRepository, IMapper mapper)
        {
            _siteRepository = sitesRepository;
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _mapper = mapper;
        }

        private Task<IEnumerable<SharePointSiteRolesDto>> GetFullControlSharePointSiteRolesBySiteId(int siteCollectionId)
        {
            return _siteRepository.GetFullControlSharePointSiteRolesBySiteId(siteCollectionId, CancellationToken.None);
        }

        public async Task<Dictionary<string, JToken>> GetFullControlPermissionMapForSiteId(int siteCollectionId)
        {
            // Only the first full-control role returned is used; any others are ignored.
            SharePointSiteRolesDto fullControlPermission = (await GetFullControlSharePointSiteRolesBySiteId(siteCollectionId)).FirstOrDefault();

            // With no full-control role the map is empty. Otherwise it holds one entry keyed by
            // that role's Title with the value true, so a role titled X yields { X: true }.
            return fullControlPermission is null ? new Dictionary<string, JToken>() : new Dictionary<string, JToken>
            {
                [fullControlPermission.Title] = JToken.FromObject(true)
            };
        }

        public Task<Dictionary<int, SharePointSiteRolesDto>> GetAllFullControlSharePointSiteRoles()
        {
            return _siteRepository.GetAllFullControlSharePointSiteRoles();
        }

        public async Task<IEnumerable<SharePointSiteRolesDto>> GetSharePointSiteRolesBySiteId(int siteCollectionId)
        {
            // Only a null Description removes a role; an empty description still passes.
            return (await _siteRepository.GetSharePointSiteRolesBySiteId(siteCollectionId)).Where(r => r.Description != null);
        }

        public async Task<IEnumerable<SharePointSiteRolesDto>> GetSitePermissionRolesForSpObject(int spObjectId)
        {
            int siteId = await _siteRepository.GetSiteIdFromSharePointObjectId(spObjectId);

            // Goes through the filtered lookup, so roles without a description are excluded here
            // as well.
            return await GetSharePointSiteRolesBySiteId(siteId);
        }

        public async Task<IEnumerable<SharePointSiteRolesDto>> GetAssignableSitePermissionRolesForSpObject(int spObjectId)
        {
            return (await GetSitePermissionRolesForSpObject(spObjectId))
                .Where(r => r.BasePermissionId != LONG_LimitedAccessBasePermissionId);
        }

        public Task<IEnumerable<SiteCollectionAdministratorInfo>> GetSiteAdministrators(int tenantId, int siteId)
        {
            // The collection initializer places just this one site id in the filter, so only that
            // site's administrators are requested.
            return _siteRepository.GetAdministrators(tenantId, new FilterValue<int>
            {
                siteId
            });
        }

        public Task<List<int>> GetSiteIdsFromRootWebs(int tenantId, List<int> rootWebSpObjectIds)
        {
            return _siteRepository.GetSiteIdsFromSharePointObjectIds(tenantId, rootWebSpObjectIds);
        }

        public Task<int> GetSiteIdFromSharePointObject(int spObjectId)
        {
            return _siteRepository.GetSiteIdFromSharePointObjectId(spObjectId);
        }

        /// <summary>
        /// Retrieve the permission role assignments and the SharePoint Groups assigned 
        /// with any given permission roles on the given SP Object id
        /// </summary>
        public async Task<object> GetSpGroupsAndPermissionRolesForSpObject(int tenantId, int spObjectId)
        {
            // The scope filter holds only this object's id and the principal-type filter holds
            // only SharePoint groups; every other filter is AllSelected. The result is
            // materialised once so the loop below can walk it.
            List<SpObjectPermission> roles = (await _sharePointObjectsRepository.GetRoleAssignmentsForScopeIdsAsync(tenantId, new FilterValue<int>
            {
                spObjectId
            }, FilterValue<int>.AllSelected, new FilterValue<int>
            {
                (int)PrincipalTypeEnum.SharePointGroup
            }, FilterValue<int>.AllSelected, FilterValue<int>.AllSelected)).ToList();

            List<PrincipalHierarchyTreeViewModel> spGroups = new();
            // Assignments are grouped by PrincipalUsername. The first assignment for a username
            // creates a node from its principal id, name and username, and each later one appends
            // its role ID to that node. For example, assignments for A, B, A give two nodes: A
            // with two role ids and B with one, in order of first appearance.
            foreach (SpObjectPermission role in roles)
            {
                if (spGroups.Any(g => g.Email == role.PrincipalUsername))
                {
                    // Find cannot return null here, because Any has just matched the same
                    // username.
                    spGroups.Find(g => g.Email == role.PrincipalUsername).PermissionRoleIDs.Add(role.ID);
                }
                else
                {
                    spGroups.Add(new PrincipalHierarchyTreeViewModel
                    {
                        DatabaseId = role.PrincipalID,
                        Name = role.PrincipalName,
                        Email = role.PrincipalUsername,
                        PermissionRoleIDs = new List<int> { role.ID }
                    });
                }
            }

            // The anonymous object's property names, sitePermissionRoles and spGroups, are the
            // names callers see. The role list is the assignable one, so limited-access roles are
            // absent from it.
            return new
            {
                sitePermissionRoles = await GetAssignableSitePermissionRolesForSpObject(spObjectId),
                spGroups
            };
        }

        public Task AddSiteAdmins(IEnumerable<SiteAdminEntry> siteAdmins)
        {
            return _siteRepository.AddSiteAdmins(siteAdmins, CancellationToken.None);
        }

        public Task RemoveSiteAdmins(IEnumerable<SiteAdminEntry> siteAdmins)
        {
            return _siteRepository.RemoveSiteAdmins(siteAdmins, CancellationToken.None);
        }
    }
}
