/*
 * Runs lifecycle actions over a request's sites: keep until a date, delete, archive, restore a
 * deleted site and restore an archived one. All of them go through one private loop that reports a
 * progress row per site and collects the ids of the sites that succeeded. Delete and
 * restore-deleted act on the remote site, or on its group through Graph when the site has one, and
 * only after the loop write the successful ids to the database in one call. Archive and unarchive
 * make their Teams call and their database write inside the per-site action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Lifecycle;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.Notifier.DTO.LifecycleManagementActions;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Governance;
using MivaVex.SecurityManager.Business.Governance.SharePointCrawlerFactory;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Models;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph;
using MivaVex.SecurityManager.SPO.Model;

namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    /// <summary>
    /// Keeps, deletes, archives and restores the sites of a lifecycle action for one caller, with
    /// one progress row per site. A group-connected site is deleted and restored through its
    /// group, and a team is archived and unarchived in Teams; the database follows each site that
    /// succeeded.
    /// </summary>
    public class LifecycleManagementService : ILifecycleManagementService
    {
        private readonly IPointAuthenticationContext _authenticationContext;
        private readonly IPointSecurityContext _pointSecurityContext;
        private readonly IGraphGroupManager _graphGroupManager;
        private readonly ISharePointCrawlerFactory _sharePointCrawlerFactory;
        private readonly ISitesRepository _sitesRepository;
        private readonly ITaskRepository _taskRepository;
        private readonly IReportRepository _reportRepository;
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        private readonly IObjectIdentityService _objectIdentityService;
        private readonly ITenantRepository _tenantRepository;
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;
        private readonly ISecurityGroupsRepository _securityGroupsRepository;
        private readonly IPrincipalRepository _principalRepository;
        private readonly IPermissionsService _permissionsService;
        private readonly IUnifiedGroupManager _unifiedGroupManager;

        /// <summary>
        /// All fifteen dependencies are kept as given with no null checks, so a missing one fails
        /// only when a method first uses it.
        /// </summary>
        public LifecycleManagementService(IPointAuthenticationContext authenticationContext, IPointSecurityContext pointSecurityContext, IGraphGroupManager graphGroupManager, ISharePointCrawlerFactory sharePointCrawlerFactory, ISitesRepository sitesRepository, ITaskRepository taskRepository, IReportRepository reportRepository, ISharePointObjectsRepository sharePointObjectsRepository, IObjectIdentityService objectIdentityService, ITenantRepository tenantRepository, IUnifiedGroupsRepository unifiedGroupsRepository, ISecurityGroupsRepository securityGroupsRepository, IPrincipalRepository principalRepository, IPermissionsService permissionsService, IUnifiedGroupManager unifiedGroupManager)
        {
            _authenticationContext = authenticationContext;
            _pointSecurityContext = pointSecurityContext;
            _graphGroupManager = graphGroupManager;
            _sharePointCrawlerFactory = sharePointCrawlerFactory;
            _sitesRepository = sitesRepository;
            _taskRepository = taskRepository;
            _reportRepository = reportRepository;
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _objectIdentityService = objectIdentityService;
            _tenantRepository = tenantRepository;
            _unifiedGroupsRepository = unifiedGroupsRepository;
            _securityGroupsRepository = securityGroupsRepository;
            _principalRepository = principalRepository;
            _permissionsService = permissionsService;
            _unifiedGroupManager = unifiedGroupManager;
        }

        public async Task KeepSiteUntil(KeepSiteUntilDTO keepSiteUntilDTO, IProgressNotifier progressNotifier)
        {
            // Read once per request and captured by both lambdas, so every progress row and every
            // database write of this run carries the same principal id.
            int principalId = _pointSecurityContext.GetUser(keepSiteUntilDTO.TenantId).Id;

            // Passes its own row builder so the progress rows carry the keep-until date; the
            // loop's result is discarded, so a failing site shows only in its progress row.
            await executeForSites(keepSiteUntilDTO, progressNotifier,
                (site, group, index) => new KeepSiteEntityDTO(principalId, site.SiteName, site.SiteType, site.SiteName, site.DatabaseId, keepSiteUntilDTO.KeepSiteUntil, index),
                (site, group) => _sitesRepository.KeepSiteUntil(site.DatabaseId, principalId, keepSiteUntilDTO.KeepSiteUntil, keepSiteUntilDTO.Comment));
        }

        public async Task<LifecycleManagementActionResult> DeleteSite(BaseLifecycleActionDto deleteSiteDTO, IProgressNotifier progressNotifier)
        {
            // Fetched once and reused by every ClientSite.Open below; if this throws, the call
            // ends before any progress is reported.
            Guid tenantGuid = await _tenantRepository.GetTenantGuid(deleteSiteDTO.TenantId);

            LifecycleManagementActionResult result = await executeForSites(deleteSiteDTO, progressNotifier, null, async (site, group) =>
            {
                // A group-connected site goes with its group; deleting only the site would leave
                // the group pointing at nothing.
                if (group != null)
                {
                    await _graphGroupManager.DeleteGroups(new List<string> { group.GroupObjectID.ToString() });
                }
                else
                {
                    // The using block disposes the opened site even when DeleteSite throws; the
                    // exception still reaches the loop, which marks this site failed.
                    using (ClientSite clientSite = ClientSite.Open(tenantGuid, site.Url, _authenticationContext, site.SiteType, true, site.DatabaseId))
                    {
                        clientSite.DeleteSite(_authenticationContext);
                    }
                }
            });

            // Only sites whose remote delete succeeded are soft-deleted, in one batch after the
            // loop, and with none the database is not touched; if this batch throws, the remote
            // deletions already done stay done.
            if (result.SiteId.Any())
            {
                int principalId = _pointSecurityContext.GetUser(deleteSiteDTO.TenantId).Id;
                await _sitesRepository.SoftDeleteSitesAndConnectedGroups(deleteSiteDTO.TenantId, result.SiteId.ToList(), principalId, DateTime.UtcNow, deleteSiteDTO.Comment);
            }

            return result;
        }

        public async Task<LifecycleManagementActionResult> ArchiveSite(BaseLifecycleActionDto archiveSiteDTO, IProgressNotifier progressNotifier)
        {
            int principalId = _pointSecurityContext.GetUser(archiveSiteDTO.TenantId).Id;

            return await executeForSites(archiveSiteDTO, progressNotifier, null, async (site, group) =>
            {
                // Only a group with a team Guid gets a Teams archive call; a plain site, or a
                // group without a team, goes straight to the database update.
                if (group != null && !string.IsNullOrEmpty(group.AuditTeamGuid))
                {
                    await _graphGroupManager.ArchiveTeam(group.AuditTeamGuid, _authenticationContext);
                }

                // This runs inside the per-site action, so if it throws after the team was
                // archived, the site is still reported failed and left out of the result.
                await _sitesRepository.ArchiveSite(site.DatabaseId, site.SiteName, principalId, DateTime.UtcNow, archiveSiteDTO.Comment);
            });
        }

        public async Task<LifecycleManagementActionResult> RestoreDeletedSite(BaseLifecycleActionDto restoreSiteDTO, IProgressNotifier progressNotifier)
        {
            Guid tenantGuid = await _tenantRepository.GetTenantGuid(restoreSiteDTO.TenantId);

            LifecycleManagementActionResult result = await executeForSites(restoreSiteDTO, progressNotifier, null, async (site, group) =>
            {
                if (group != null)
                {
                    await _graphGroupManager.RestoreGroups(new List<string> { group.GroupObjectID.ToString() });
                }
                else
                {
                    using (ClientSite clientSite = ClientSite.Open(tenantGuid, site.Url, _authenticationContext, site.SiteType, true, site.DatabaseId))
                    {
                        clientSite.RestoreSite(_authenticationContext);
                    }
                }
            });

            // Succeeded site ids and their group database ids go to one restore call; a group id
            // is there only for the sites that had a group.
            if (result.SiteId.Any())
            {
                await _sitesRepository.RestoreConnectedSitesAndGroups(restoreSiteDTO.TenantId, result.SiteId.ToList(), result.GroupDatabaseId.ToList(), CancellationToken.None);
            }

            return result;
        }

        public async Task<LifecycleManagementActionResult> RestoreArchivedSite(BaseLifecycleActionDto restoreArchivedSiteDto, IProgressNotifier progressNotifier)
        {
            return await executeForSites(restoreArchivedSiteDto, progressNotifier, null, async (site, group) =>
            {
                if (group != null && !string.IsNullOrEmpty(group.AuditTeamGuid))
                {
                    await _graphGroupManager.UnarchiveTeam(group.AuditTeamGuid, _authenticationContext);
                }

                // Unlike ArchiveSite, only the site's id and name are passed: no principal, time
                // or comment.
                await _sitesRepository.UnarchiveSite(site.DatabaseId, site.SiteName);
            });
        }

        /// <summary>
        /// Runs the action on each site of the request, one progress row a site. A site that fails
        /// is reported with its error and left out of the result; the others go on.
        /// </summary>
        private async Task<LifecycleManagementActionResult> executeForSites(BaseLifecycleActionDto actionDto, IProgressNotifier progressNotifier,
            Func<SiteInfoLite, UnifiedGroupData, int, BaseLifecycleEntityDTO> createEntity,
            Func<SiteInfoLite, UnifiedGroupData, Task> siteAction)
        {
            // A null site list becomes empty, and duplicate ids collapse: Sites with ids 5, 5 and
            // 7 give two ids, so OnJobStarted reports 2.
            List<int> siteIds = (actionDto.Sites ?? new List<SiteLifeCycleInfo>()).Select(x => x.SiteId).Distinct().ToList();

            progressNotifier.OnJobStarted(new InitialEntityDTO(siteIds.Count));

            var succeededSiteIds = new List<int>();
            var succeededGroupIds = new List<int>();
            int principalId = _pointSecurityContext.GetUser(actionDto.TenantId).Id;
            // Pre-incremented per site, so rows are numbered from 1 in the order the repository
            // returns the sites, not the request's order.
            int index = 0;

            foreach (SiteInfoLite site in _sitesRepository.GetConnectedSiteCollectionByDbId(siteIds))
            {
                // The group lookup sits outside the try, so an exception here does not become a
                // failed row; it leaves the loop, and OnJobFinished is not called.
                UnifiedGroupData group = site.GroupDatabaseId.HasValue ? await _unifiedGroupsRepository.GetUnifiedGroupByIdAsync(site.GroupDatabaseId.Value) : null;

                BaseLifecycleEntityDTO entity = createEntity != null
                    ? createEntity(site, group, ++index)
                    : new BaseLifecycleEntityDTO(principalId, site.SiteName, site.SiteType, site.SiteName, site.DatabaseId, ++index);
                // Set after either builder, so every row is typed as a site whatever the builder
                // left in it.
                entity.EntityType = EntityTypeEnum.Site;

                try
                {
                    // Ids are recorded only after the action completes without throwing; a
                    // throwing site adds neither its site id nor its group id.
                    await siteAction(site, group);

                    succeededSiteIds.Add(site.DatabaseId);

                    if (group != null)
                    {
                        succeededGroupIds.Add(group.ID);
                    }
                }
                catch (Exception e)
                {
                    // The exception is logged and its message shown on the row, then the loop goes
                    // on to the next site.
                    LogManager.WriteException(e, $"Lifecycle action failed on site {site.Url}.");

                    entity.LoadingStepStatus = LoadingStepStatusEnum.Failed;
                    entity.ErrorMessage = e.Message;
                }

                progressNotifier.OnJobUpdated(entity);
            }

            // Reached only when the loop completes; for ids 5 and 7 with 7 failing, rows 1 and 2
            // are sent, then this call, and the result holds SiteId [5].
            progressNotifier.OnJobFinished();

            return new LifecycleManagementActionResult
            {
                SiteId = succeededSiteIds,
                GroupDatabaseId = succeededGroupIds
            };
        }
    }
}
