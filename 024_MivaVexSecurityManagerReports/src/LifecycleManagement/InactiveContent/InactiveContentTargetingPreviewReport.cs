/*
 * Builds a preview tree of the sites that inactive-content targeting would select for a tenant,
 * restricted to sites the user may view and that are in the Active state. Each site node carries
 * its actions and its activity verdict from getSiteActivity, which works from the newest activity
 * date, the keep-until date and the inactive-days option. Site owners become child nodes. A site
 * is marked orphaned unless at least one owner is undeleted with an enabled account, and that flag
 * is copied to its owner nodes. The sorted tree is returned together with the count of orphaned
 * sites.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Extensions;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.AdditionalDataModels;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Tasks.Targeting;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.SecurityManager.Base.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.LifecycleManagement.InactiveContent
{
    using MivaVex.SecurityManager.Base.Enums;

    [ReportSecurity(PointRBSBasePermissionsEnum.ViewInactiveContent)]
    [ReportDescriptor(ReportTypeEnum.InactiveContentTargetingPreview, "Selection Preview")]
    public class InactiveContentTargetingPreviewReport : ReportBase<InactiveContentTargetingPreviewViewModel, FlatTreeListData, InactiveContentTargetingPreviewAdditionalData>
    {
        private readonly ITaskSiteTargetService _taskSiteTargetService;
        private readonly ISitesRepository _sitesRepository;
        private readonly IGlobalOptionsService _globalOptionsService;
        private readonly IMapper _mapper;

        public InactiveContentTargetingPreviewReport(
            ITenantRepository tenantRepository,
            ITaskSiteTargetService taskSiteTargetService,
            ISitesRepository sitesRepository,
            IGlobalOptionsService globalOptionsService,
            IMapper mapper) : base(tenantRepository)
        {
            _taskSiteTargetService = taskSiteTargetService;
            _sitesRepository = sitesRepository;
            _globalOptionsService = globalOptionsService;
            _mapper = mapper;

            ReportSettings.ControlType = ReportControlTypeEnum.FlatTree;
        }

        protected override async Task<(FlatTreeListData, InactiveContentTargetingPreviewAdditionalData)> loadDataAndAdditionalDataInternal()
        {
            int tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            // isPreview: true asks the targeting service for the preview selection; the list is
            // materialized so it can be tested and intersected below.
            var siteIdsForInactiveContent = (await _taskSiteTargetService.GetSiteIdsForInactiveCategory(tenantId, isPreview: true))?.ToList();

            // When nothing is selected, an empty tree and an empty additional-data object are
            // returned, so the count stays at its default.
            if (siteIdsForInactiveContent == null || !siteIdsForInactiveContent.Any())
                return (new InactiveContentTargetingPreviewViewModel(), new InactiveContentTargetingPreviewAdditionalData());

            // The user's viewable sites are narrowed to the targeted ids, so the repository only
            // loads sites that are both permitted and selected.
            var sitePermissionsCanView = _securityContext.GetSitePermissions(tenantId).IntersectWith(siteIdsForInactiveContent);
            var siteInfos = (await _sitesRepository.GetAllSiteInfosAsync(tenantId, sitePermissionsCanView, _cancellationToken)).Where(s => s.State == SiteStateEnum.Active).ToList();
            // Owners are looked up by SiteCollectionID, which is matched below against each site's
            // DatabaseId.
            var allSiteOwners = (await _sitesRepository.GetSiteOrGroupOwners(siteInfos.Select(s => s.DatabaseId).ToList(), _cancellationToken)).ToLookup(o => o.SiteCollectionID);

            var racusList = new List<TreeListData>();
            int orphanedSitesCount = 0;

            foreach (var siteInfo in siteInfos)
            {
                var siteNode = _mapper.Map<SiteInfo, InactiveContentTargetingPreviewViewModel>(siteInfo);
                siteNode.Actions = ActionsHelper.GetActions(siteNode, ReportTypeEnum.InactiveContentTargetingPreview);

                var (isActive, lastActivity) = getSiteActivity(siteInfo);
                siteNode.IsActive = isActive;
                siteNode.LastActivity = lastActivity;

                // The site starts as orphaned, and any one qualifying owner clears the flag.
                if (allSiteOwners.Contains(siteInfo.DatabaseId))
                {
                    siteNode.IsOrphaned = true;
                    var siteOwners = allSiteOwners[siteInfo.DatabaseId].Select(owner =>
                    {
                        var ownerNode = _mapper.Map<PrincipalInfo, InactiveContentTargetingPreviewViewModel>(owner);
                        ownerNode.SiteType = siteNode.SiteType;
                        ownerNode.SiteId = siteNode.DatabaseId;
                        ownerNode.Actions = siteNode.Actions;

                        // AccountEnabled is compared with true, so a null value counts as not
                        // enabled and does not clear the orphan flag.
                        if (!owner.IsDeleted && owner.AccountEnabled == true)
                        {
                            siteNode.IsOrphaned = false;
                        }
                        return ownerNode;
                    }).ToList();

                    // This runs after ToList has evaluated every owner, so each child gets the
                    // site's final orphan verdict rather than the value at the time it was mapped.
                    siteOwners.ForEach(o => { o.IsOrphaned = siteNode.IsOrphaned; });

                    siteNode.Children = siteOwners
                        .OrderBy(n => n.Name)
                        .Cast<TreeListData>()
                        .ToList();

                }
                else
                {
                    // A site with no owner records at all is always orphaned.
                    siteNode.IsOrphaned = true;
                }

                if (siteNode.IsOrphaned.Value)
                    orphanedSitesCount++;

                racusList.Add(siteNode);
            }

            // The root node exists only to hold the site nodes, sorted by name.
            var model = new InactiveContentTargetingPreviewViewModel
            {
                Children = racusList.OrderBy(s => s.Name).ToList()
            };

            var additionalData = new InactiveContentTargetingPreviewAdditionalData
            {
                OrphanedSitesCount = orphanedSitesCount
            };

            return (model, additionalData);
        }

        /// <summary>
        /// Returns the activity verdict with the newest of the four activity dates, which is null
        /// when none is known.
        /// </summary>
        private (ActivityTypeEnum?, DateTime?) getSiteActivity(SiteInfo siteInfo)
        {
            var lastActivity = DateTimeUtils.MaxOrNull(new DateTime?[]
            {
                siteInfo.SharePointLastActivity,
                siteInfo.ExchangeLastActivity,
                siteInfo.TeamsLastActivity,
                siteInfo.YammerLastActivity,
            });

            // A keep-until date before today marks the site Expired, and this check takes
            // precedence over the activity check.
            if (siteInfo.KeepUntilDate != null && siteInfo.KeepUntilDate < DateTime.Today)
            {
                return (ActivityTypeEnum.Expired, lastActivity);
            }

            // The option is read synchronously for every site processed.
            var unusedDays = _globalOptionsService.GetOption_Integer(OptionIDEnum.InactiveContentDays).GetAwaiter().GetResult();
            var workDays = DateTimeUtils.GetDaysSinceDate(lastActivity);

            // A site is Active only if its days since last activity are known and strictly below
            // the threshold. For example, with a threshold of 90 days, activity 30 days ago gives
            // Active, while 90 days ago or no activity date gives Inactive.
            return (workDays != null && workDays < unusedDays ? ActivityTypeEnum.Active : ActivityTypeEnum.Inactive, lastActivity);
        }
    }
}
