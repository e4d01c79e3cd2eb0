/*
 * Reads a tenant's sites or groups from their repositories under the caller's security context,
 * keeps only rows of the matching type, and projects each row into a loading-state entry. Each
 * method awaits the repository call but returns a deferred LINQ query. The filtering and
 * projection therefore run only when the caller enumerates the result, and they run again on every
 * enumeration. Both projections apply the same rule to LastRefreshTime.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;


namespace MivaVex.SecurityManager.Business.LoadingStateService
{
    public class LoadingStateService : ILoadingStateService
    {
        public ISitesRepository SitesRepository { get; }
        public IUnifiedGroupsRepository GroupsRepository { get; }

        private readonly IMapper _mapper;
        
        public LoadingStateService(ISitesRepository sitesRepository, IUnifiedGroupsRepository groupsRepository, IMapper mapper)
        {
            SitesRepository = sitesRepository;
            GroupsRepository = groupsRepository;
            _mapper = mapper;
        }

        /// <summary>
        /// Only rows whose Type is Site are kept, so any group rows in the site list are dropped
        /// here.
        /// </summary>
        public async Task<IEnumerable<SiteLoadingStateInfo>> GetSiteLoadingStates(int tenantId, IPointSecurityContext pointSecurityContext)
        {
            var sites = await SitesRepository.GetSitesForListAsync(tenantId, pointSecurityContext);
            // LastRefreshTime is reported only when it differs from LastCrawlDatetime: both at
            // 10:00 gives null, while 10:05 against 10:00 gives 10:05.
            var selectSites = sites
                .Where(x => x.Type == SiteTypeEnum.Site)
                .Select(x => new SiteLoadingStateInfo
                {
                    LastRefreshTime = x.LastRefreshTime == x.LastCrawlDatetime ? null : x.LastRefreshTime,
                    LoadingState = x.LoadingState,
                    State = x.State,
                    SharePointObjectId = x.SharePointObjectId,
                    SiteGuid = x.Guid,
                    LastSuccessfulSyncExecutedOn = x.LastSuccessfulSyncExecutedOn,
                    SiteName = x.Title,
                    SiteUrl = x.SiteUrl,
                    SiteType = x.Type,
                    StatusReason = x.StatusReason,
                    DatabaseId = x.Id,
                    LastCrawlStatus = x.LastCrawlStatus,
                    LastCrawlDuration = x.LastCrawlDuration
                });
            return selectSites;
        }

        public async Task<IEnumerable<GroupLoadingStateInfo>> GetGroupLoadingStates(
            int tenantId,
            IPointSecurityContext pointSecurityContext)
        {
            // Only rows whose Type is Group are kept.
            var groups = await GroupsRepository.GetGroupsForListAsync(tenantId, pointSecurityContext);
            // IsTeam falls back to false when AdditionalData reports no value, and the group's
            // linked site comes from ReferenceConnectedSiteId.
            var selectGroups =  groups
                .Where(x => x.Type == SiteTypeEnum.Group)
                .Select( x => new GroupLoadingStateInfo
                {
                    DatabaseId = x.Id,
                    LoadingState = x.LoadingState,
                    State = x.State,
                    StatusReason = x.StatusReason,
                    LastRefreshTime = x.LastRefreshTime == x.LastCrawlDatetime ? null : x.LastRefreshTime,
                    IsTeam = x.AdditionalData.IsTeam ?? false,
                    LastSuccessfulSyncExecutedOn = x.LastSuccessfulSyncExecutedOn,
                    GroupGuid = x.Guid,
                    GroupName = x.Title,
                    LastCrawlDuration = x.LastCrawlDuration,
                    LastCrawlStatus = x.LastCrawlStatus,
                    ConnectedSiteDatabaseId = x.ReferenceConnectedSiteId
                });
			return selectGroups;
        }
    }
}
