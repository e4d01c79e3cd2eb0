/*
 * Builds the site structure report as a tree, with one top node per selected site collection and
 * its content below, down to the chosen display level. The site collection ids are read through a
 * throttled filter, and any throttling is recorded on the report. The ids are turned into root
 * object ids. The structure repository returns objects grouped by key, and entries under -1 are
 * used as the roots. Each root is mapped with its site type and actions, and TreeStructureBuilder
 * attaches its descendants. The roots are then placed, sorted by name, under an unnamed container
 * node.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.SiteDetailsReports
{
    [ReportDescriptor(ReportTypeEnum.SiteStructureReport, "Site Structure", "$Resources:Business,Reports.ReportDescription.SiteStructure", ReportTagEnum.Global)]
    public class SiteStructureReport : TreeSiteContentReport
    {
        private readonly ISitesRepository _sitesRepository;

        public SiteStructureReport(ITenantRepository tenantRepository, IMapper mapper, ISharePointObjectsRepository sharePointObjectsRepository,
            ISitesRepository sitesRepository) : base(tenantRepository, mapper, sharePointObjectsRepository, sitesRepository)
        {
            _sitesRepository = sitesRepository;
            // These filters feed the site id list and the content level that loadDataInternal
            // reads.
            registerFilter(BuiltinFilters.SiteCollectionsFilter);
            registerFilter(BuiltinFilters.ContentLevelDisplayFilter);
        }

        protected async override Task<SiteContentTreeViewModel> loadDataInternal()
        {
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            // The throttled read may cut the selection, and markAsThrottled records that state on
            // the report.
            var siteIds = _currentFilters.GetThrottledFilterValue<int>(BuiltinFilters.SiteCollectionsFilter, out var reportThrottlingState);
            markAsThrottled(reportThrottlingState);
            // If no level is selected, FirstOrDefault gives 0, which is then cast to
            // ContentLevelDisplayEnum.
            var contentLevel = _currentFilters.GetFilterValue<int>(BuiltinFilters.ContentLevelDisplayFilter).FirstOrDefault();

            var rootObjectIds = await _sitesRepository.GetSharePointObjectIdsFromSiteIds(tenantId, siteIds, _cancellationToken);

            Dictionary<int, SiteInfoBase> siteInfos;

            // With all sites selected, every basic site info for the tenant is fetched instead of
            // passing the id list.
            if (siteIds.IsAllSelected)
            {
                siteInfos = await _sitesRepository.GetAllBasicSiteInfosByIdAsync(tenantId, _cancellationToken);
            }
            else
            {
                siteInfos = await _sitesRepository.GetBasicSiteInfosByIdAsync(tenantId, _cancellationToken, siteIds);
            }

            var rootSharePointObjectModels = await _sharePointObjectsRepository.GetMappedStructureAsync(tenantId, rootObjectIds, (ContentLevelDisplayEnum)contentLevel, _cancellationToken);

            // Returned as is when there are no roots, so the caller always gets a node with a
            // non-null, possibly empty, Children list.
            var emptyRootNode = new SiteContentTreeViewModel { Children = new List<TreeListData>() };
            if (rootSharePointObjectModels.ContainsKey(-1) && rootSharePointObjectModels[-1].Any())
            {
                var rootDataList = new List<SiteContentTreeViewModel>();

                // Iterating rootObjectIds rather than the -1 group skips ids the repository did
                // not return a root for.
                foreach (var rootObjectId in rootObjectIds)
                {
                    var root = rootSharePointObjectModels[-1].FirstOrDefault(x => x.ID == rootObjectId);
                    if (root != null)
                    {
                        // A root whose site is missing from siteInfos falls back to
                        // SharePointOnlineSite.
                        var siteType = siteInfos.ContainsKey(root.SiteID) ? siteInfos[root.SiteID].SiteType : SiteTypeEnum.SharePointOnlineSite;
                        var rootData = _mapper.Map<SharePointObjectNode, SiteContentTreeViewModel>(root, opt => opt.AfterMap((src, dest) =>
                        {
                            dest.SiteType = siteType;
                            // Actions are computed inside AfterMap after SiteType is set, since
                            // GetActions receives the filled node.
                            dest.Actions = ActionsHelper.GetActions(dest, ReportType);
                        }));
                        rootData.Children.AddRange(TreeStructureBuilder.CreateTreeStructure<SiteContentTreeViewModel>(rootSharePointObjectModels, rootObjectId, siteType, ReportType, _mapper));
                        rootDataList.Add(rootData);
                    }
                }
                // Roots are sorted by name, so the order of the requested ids does not carry into
                // the output.
                emptyRootNode.Children.AddRange(rootDataList.OrderBy(x => x.Name));
            }
            return emptyRootNode;
        }
    }
}
