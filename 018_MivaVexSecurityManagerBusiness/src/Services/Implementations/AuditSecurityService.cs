/*
 * Answers per-tenant questions about which sites and unified groups a caller may see, based on the
 * permissions held in the passed security context. The two detail methods narrow the caller's
 * permissions to the requested IDs and pass them to the repository query. The two access checks
 * let global readers through at once; for anyone else they search the permission-trimmed listing
 * for a single GUID. Both repositories are injected once and shared by all four methods.
 */
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Interfaces.Services;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    public class AuditSecurityService : IAuditSecurityService
    {

        private readonly ISitesRepository _siteRepository;
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;

        public AuditSecurityService(ISitesRepository siteRepository, IUnifiedGroupsRepository unifiedGroupsRepository)
        {
            _siteRepository = siteRepository;
            _unifiedGroupsRepository = unifiedGroupsRepository;
        }

        public async Task<IEnumerable<global::MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup.UnifiedGroupData>> GetGroupDetails(int tenantId, IEnumerable<int> groupIds, IPointSecurityContext pointSecurityContext)
        {
            // group permissions for current tenant intersected with passed groupIds
            PointUserGroupPermissions permissions = (PointUserGroupPermissions)pointSecurityContext.GetGroupPermissions(tenantId).IntersectWith(groupIds);

            return await _unifiedGroupsRepository.GetUnifiedGroupsByTenantIdAsync(tenantId, permissions, CancellationToken.None);
        }

        public async Task<IEnumerable<global::MivaVex.SecurityManager.Base.RepositoryDataTypes.Site.SiteInfo>> GetSiteDetails(int tenantId, IPointSecurityContext pointSecurityContext, IEnumerable<int> siteIds)
        {
            // site permissions for current tenant intersected with passed siteIds
            PointUserSitePermissions permissions = (PointUserSitePermissions)pointSecurityContext.GetSitePermissions(tenantId).IntersectWith(siteIds);

            return await _siteRepository.GetAllSiteInfosAsync(tenantId, permissions, CancellationToken.None);
        }

        public async Task<bool> DoesUserHaveAccessToSiteAsync(int tenantId, Guid siteGuid, IPointSecurityContext pointSecurityContext)
        {
            // Global readers get true without any repository call, so the GUID is not checked
            // against the existing sites.
            if (pointSecurityContext.GetBasePermissions(tenantId).HasGlobalReadAccess)
            {
                return true;
            }

            var sitePermissions = pointSecurityContext.GetSitePermissions(tenantId);

            // Otherwise the whole site listing, trimmed by the caller's site permissions, is
            // loaded and searched for the GUID; an empty listing yields false.
            return (await _siteRepository.GetAllSiteInfosAsync(tenantId, sitePermissions, CancellationToken.None)).Any(s => s.Guid.Equals(siteGuid));
        }

        public async Task<bool> DoesUserHaveAccessToGroupAsync(int tenantId, Guid groupObjectId, IPointSecurityContext pointSecurityContext)
        {
            if (pointSecurityContext.GetBasePermissions(tenantId).HasGlobalReadAccess)
            {
                return true;
            }

            var groupPermissions = pointSecurityContext.GetGroupPermissions(tenantId);

            // Same pattern as the site check, matching on GroupObjectID rather than on a database
            // ID.
            return (await _unifiedGroupsRepository.GetUnifiedGroupsByTenantIdAsync(tenantId, groupPermissions, CancellationToken.None)).Any(s => s.GroupObjectID.Equals(groupObjectId));
        }
    }
}
